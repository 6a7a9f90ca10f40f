using Rg.Plugins.Popup.Services;
using System;

namespace Ixlevel.Forms.Templates
{
    public partial class PopupGameConfirm :Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Receives 0 for the single or left button and 1 for the right button; it is invoked once
        /// per click, and with no handler set the click only closes the popup.
        /// </summary>
        public Action <int> OnAnswered;//antwortet 0 oder 1
        public double PopupWidth { get; set; } = 350;//wir erzeugen eine eigene Variable, um einen Berechnungsfehler vorzubeugen

        /// <summary>
        /// Shows one or two answer buttons depending on button2. The caller reads the result
        /// through OnAnswered, which must be set before a button is pressed or the answer is lost.
        /// </summary>
        public PopupGameConfirm(string title, string photo, string message, string categories, string button1, string button2)
        {
            InitializeComponent();
            LabelTitle.Text = title;
            // The stored photo value is resolved to a URL with the "Profile" kind, not used as an
            // image source directly.
            Photo.Source = Helpers.UtilIxlevel.Current.GetPhotoUrl(photo, "Profile");
            LabelMessage.Text = message;
            LabelCategories.Text = categories;//kategoriennamen untereinander

            // Only an exactly empty button2 selects the single-button layout; any other text, even
            // a space, shows two buttons. A null button2 throws here instead of falling back to
            // one button.
            if (button2.Equals("")) 
            {
                ButtonAnswerSingle.Text = button1;
                GridButtonsSingle.IsVisible = true;
                GridButtonsDouble.IsVisible = false;
            }
            else
            {
                ButtonAnswerDouble1.Text = button1;
                ButtonAnswerDouble2.Text = button2;
                GridButtonsSingle.IsVisible = false;
                GridButtonsDouble.IsVisible = true;
            }
        }

        /// <summary>
        /// Wired to both the single button and the left button of the pair, so either one reports
        /// 0.
        /// </summary>
        private async void ButtonAnswer1_Clicked(object sender, EventArgs e)
        {
            // The answer is reported before the popup is removed, so the handler runs while the
            // page is still on the popup stack.
            OnAnswered?.Invoke(0);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(this);
        }

        private async void ButtonAnswer2_Clicked(object sender, EventArgs e)
        {
            OnAnswered?.Invoke(1);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(this);
        }

        // ### Methods for supporting animations in your popup page ###

        // Invoked when a page is about to show
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        // Invoked when a page is about to disappear
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        // Invoked when the appearing animation begins
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }

        // Invoked when the appearing animation ends
        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
        }

        // Invoked when the disappearing animation begins
        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
        }

        // Invoked when the disappearing animation ends
        protected override void OnDisappearingAnimationEnd()
        {
            base.OnDisappearingAnimationEnd();
        }


        protected override System.Threading.Tasks.Task OnAppearingAnimationBeginAsync()
        {
            return base.OnAppearingAnimationBeginAsync();
        }

        protected override System.Threading.Tasks.Task OnAppearingAnimationEndAsync()
        {
            return base.OnAppearingAnimationEndAsync();
        }

        protected override System.Threading.Tasks.Task OnDisappearingAnimationBeginAsync()
        {
            return base.OnDisappearingAnimationBeginAsync();
        }

        protected override System.Threading.Tasks.Task OnDisappearingAnimationEndAsync()
        {
            return base.OnDisappearingAnimationEndAsync();
        }

        // ### Overrided methods which your can use to check whether the popup page is closable or not ###

        // Invoked when the hardware back button is pressed
        protected override bool OnBackButtonPressed()
        {
            // Return true if you don't want to close this popup page when a back button is pressed
            return base.OnBackButtonPressed();
        }

        // Invoked when background is clicked
        protected override bool OnBackgroundClicked()
        {
            // Return false if you don't want to close this popup page when a background of the popup page is clicked

            return false;
        }
    }
}
