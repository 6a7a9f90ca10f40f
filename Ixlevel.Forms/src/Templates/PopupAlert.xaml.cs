/*
 * Shows a modal popup with a title, a message and either one or two answer buttons, filling each
 * text as literal text or as a localization key. The constructor chooses the button layout from
 * whether the second button text is empty. A button tap reports 0 or 1 through OnAnswered once,
 * then removes the popup from the popup navigation stack. Tapping the background does not dismiss
 * it, so the user has to pick a button.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;


namespace Ixlevel.Forms.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupAlert : PopupPage
    {

        /// <summary>
        /// Receives 0 for the first answer and 1 for the second; when it is null, a tap only closes
        /// the popup.
        /// </summary>
        public Action<int> OnAnswered;
        public double PopupWidth { get; set; } = 350d;
        /// <summary>
        /// Set before the callback runs, so further taps while the removal is awaited do nothing.
        /// </summary>
        bool IsAnswered;

        /// <summary>
        /// None of the four strings may be null, because StartsWith or Equals is called on each;
        /// pass "" for button2 to get a single button.
        /// </summary>
        public PopupAlert(string title, string message, string button1, string button2)
        {
            InitializeComponent();

            // A leading "!" marks literal text: the "!" is dropped and each "<br>" becomes a line
            // break, so "!Hello<br>there" shows two lines; any other value is set as a
            // localization key instead.
            if (title.StartsWith("!"))
            {
                lblTitle.Text = title.Substring(1).Replace("<br>", Environment.NewLine);
            }
            else
            {
                lblTitle.LocalizationId = title;
            }

            if (message.StartsWith("!"))
            {
                lblMessage.Text = message.Substring(1).Replace("<br>", Environment.NewLine);
            }
            else
            {
                lblMessage.LocalizationId = message;
            }

            // An empty second button selects the single-button grid; exactly one of the two grids
            // is made visible.
            if (button2.Equals(""))
            {
                if (button1.StartsWith("!"))
                {
                    ButtonAnswerSingle.Text = button1.Substring(1).Replace("<br>", Environment.NewLine);
                }
                else
                {
                    ButtonAnswerSingle.LocalizationId = button1;
                }
                GridButtonsSingle.IsVisible = true;
                GridButtonsDouble.IsVisible = false;
            }
            else
            {
                // In the two-button layout, button1 fills the first button and button2 fills the
                // second, using the same "!" rule.
                if (button1.StartsWith("!"))
                {
                    ButtonAnswerDouble1.Text = button1.Substring(1).Replace("<br>", Environment.NewLine);
                }
                else
                {
                    ButtonAnswerDouble1.LocalizationId = button1;
                }

                if (button2.StartsWith("!"))
                {
                    ButtonAnswerDouble2.Text = button2.Substring(1).Replace("<br>", Environment.NewLine);
                }
                else
                {
                    ButtonAnswerDouble2.LocalizationId = button2;
                }

                GridButtonsSingle.IsVisible = false;
                GridButtonsDouble.IsVisible = true;
            }
        }

        #region Eventos

        async void ButtonAnswer1_Clicked(object sender, EventArgs e)
        {  
            // Only the first tap answers; a second one before removal finishes is ignored.
            if (IsAnswered) return;
            IsAnswered = true;
            // The callback runs while the popup is still on the navigation stack, before the
            // removal is awaited.
            OnAnswered?.Invoke(0);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(this);
        }

        async void ButtonAnswer2_Clicked(object sender, EventArgs e)
        {  
            if (IsAnswered) return;
            IsAnswered = true;
            // Reports 1 to the callback, then removes the popup the same way as the first answer.
            OnAnswered?.Invoke(1);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(this);
        }

        #endregion

        #region Sobrescrituras

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }

        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
        }

        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
        }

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
        
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        
        /// <summary>
        /// Returning false keeps the popup open when its background is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        #endregion
    }
}
