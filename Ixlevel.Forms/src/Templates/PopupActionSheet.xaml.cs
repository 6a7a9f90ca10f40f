/*
 * Shows a popup action sheet with a translated title and message and up to five answer buttons,
 * built from one string of "key,label" entries separated by semicolons. The constructor splits
 * that string, labels and counts the filled slots, hides the rest and sizes the grid from the
 * count. Each click handler first removes the popup, then passes the key of its own entry to
 * OnAnswered. The buttons array set in the constructor is the state every handler reads back.
 */
using System;
using System.Threading.Tasks;
using Ixlevel.Forms.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupActionSheet : PopupPage
    {
        /// <summary>
        /// Raw "key,label" entries; each click handler reads its own entry again to pull out the
        /// key.
        /// </summary>
        private string[] buttons;
        /// <summary>
        /// Number of filled entries among the first five, used only to size the grid.
        /// </summary>
        private int ButtonCount = 0;

        /// <summary>
        /// Receives the key of the chosen entry; if it is null, the choice is dropped after the
        /// popup closes.
        /// </summary>
        public Action<string> OnAnswered;

        /// <summary>
        /// For example, "yes,Yes;no,No" gives two buttons labelled with translated "Yes" and "No"
        /// that answer "yes" or "no". Entries after the fifth are ignored, and a filled entry with
        /// no comma makes Split(',')[1] throw IndexOutOfRangeException.
        /// </summary>
        public PopupActionSheet(string title, string message,  string buttonTitles)
        {
            InitializeComponent();

            LabelTitle.Text = title.Translate();
            LabelMessage.Text = message.Translate();

            // An empty buttonTitles splits into one empty entry, so every slot is hidden and the
            // count stays 0.
            buttons = buttonTitles.Split(';');


            // An empty entry hides only its own slot, so "a,A;;c,C" shows buttons 1 and 3 and
            // gives a count of 2.
            if (buttons.Length > 0 && !buttons[0].Equals(""))
            {
                ButtonAnswer1.Text = buttons[0].Split(',')[1].Translate();
                ButtonCount++;
            }
            else
            {
                ButtonAnswer1.IsVisible = false;
            }


            if (buttons.Length > 1 && !buttons[1].Equals(""))
            {
                ButtonAnswer2.Text = buttons[1].Split(',')[1].Translate();
                ButtonCount++;
            }
            else
            {
                ButtonAnswer2.IsVisible = false;
            }


            if (buttons.Length > 2 && !buttons[2].Equals(""))
            {
                ButtonAnswer3.Text = buttons[2].Split(',')[1].Translate();
                ButtonCount++;
            }
            else
            {
                ButtonAnswer3.IsVisible = false;
            }

            if (buttons.Length > 3 && !buttons[3].Equals(""))
            {
                ButtonAnswer4.Text = buttons[3].Split(',')[1].Translate();
                ButtonCount++;
            }
            else
            {
                ButtonAnswer4.IsVisible = false;
            }


            if (buttons.Length > 4 && !buttons[4].Equals(""))
            {
                ButtonAnswer5.Text = buttons[4].Split(',')[1].Translate();
                ButtonCount++;
            }
            else
            {
                ButtonAnswer5.IsVisible = false;
            }


            // A fixed 170 plus 50 per visible button, so three buttons give 320.
            ActionGrid.HeightRequest = 170 + (50 * ButtonCount);

            JalbeZo.Helpers.Log.Current.WriteLine("ActionSheet height : " + ActionGrid.HeightRequest.ToString());

        }

        private async void ButtonAnswer1_Clicked(System.Object sender, System.EventArgs e)
        {
            // Removal is awaited before the callback, so the handler runs once this sheet is off
            // the popup stack.
            await PopupNavigation.Instance.RemovePageAsync(this);

            // Split(',')[0] is the text before the first comma, which is the key and not the
            // translated label.
            OnAnswered?.Invoke(buttons[0].Split(',')[0]);
        }

        private async void ButtonAnswer2_Clicked(System.Object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this);

            OnAnswered?.Invoke(buttons[1].Split(',')[0]);
        }

        private async void ButtonAnswer3_Clicked(System.Object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this);

            OnAnswered?.Invoke(buttons[2].Split(',')[0]);
        }

        private async void ButtonAnswer4_Clicked(System.Object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this);

            OnAnswered?.Invoke(buttons[3].Split(',')[0]);
        }

        private async void ButtonAnswer5_Clicked(System.Object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this);

            OnAnswered?.Invoke(buttons[4].Split(',')[0]);
        }

        /// <summary>
        /// This override and the overrides after it only call the base class, so they change no
        /// behaviour.
        /// </summary>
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

        protected override Task OnAppearingAnimationBeginAsync()
        {
            return base.OnAppearingAnimationBeginAsync();
        }

        protected override Task OnAppearingAnimationEndAsync()
        {
            return base.OnAppearingAnimationEndAsync();
        }

        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return base.OnDisappearingAnimationBeginAsync();
        }

        protected override Task OnDisappearingAnimationEndAsync()
        {
            return base.OnDisappearingAnimationEndAsync();
        }

        // ### Override Methods ###
        protected override bool OnBackButtonPressed()
        {
            // The back button is left to the base class's default handling.
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Returning false keeps the sheet open, so tapping outside it never closes it and a
        /// choice must be made.
        /// </summary>
        protected override bool OnBackgroundClicked()
        { return false; }
    }
}
