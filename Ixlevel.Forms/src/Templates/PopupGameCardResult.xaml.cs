/*
 * Shows the outcome of a game answer as a popup. A correct answer shows the medal, the score,
 * translated congratulation texts and particles, and a wrong answer hides the medal and score. The
 * popup closes itself after five seconds or when tapped. Both of these paths, and a background
 * click, invoke OnResultRemoved so the caller can continue.
 */
using Ixlevel.Forms.Extensions;
using Ixlevel.Forms.Helpers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupGameCardResult : PopupPage
    {
        int GameTypeId;

        IxlevelShared.bssGameQuestion Question { get; set; }
        IxlevelShared.bssGame Game { get; set; }

        public bool UseModalBackground { get; set; } = true;

        /// <summary>
        /// Callback run when the popup is dismissed by the timer, a tap or a background click.
        /// </summary>
        public Action OnResultRemoved;

        public PopupGameCardResult(bool isCorrectAnswer, string score)
        {
            InitializeComponent();

            Score.Text = score;

            if(isCorrectAnswer)
            {
                Medal.IsVisible = true;
                // The 50-unit top margin pushes the labels below the visible medal.
                StackLabels.Margin = new Thickness(0, 50, 0, 0);
                Title.Text = "GameAnswerCongratulations".Translate();
                Result.Text = "GameAnswerCorrectMessage".Translate();
                Score.IsVisible = true;
                // Particles span 90% of the device width around the root grid.
                Ixlevel.Forms.Helpers.UI.Current.SpawnParticles(gridRoot, 100, (int)(Ixlevel.Forms.Helpers.Settings.Current.DeviceWidth * 0.9), 4000);
            }
            else
            {
                Medal.IsVisible = false;
                StackLabels.Margin = new Thickness(0, 0, 0, 0);
                Title.Text = "GameAnswerSorry".Translate();
                Result.Text = "GameAnswerWrongMessage".Translate();
                Score.IsVisible = false;
            }

            // Returning false from the callback makes this a one-shot five-second timer.
            Device.StartTimer(new TimeSpan(0,0,0,5), () =>
            {
                // A tap has closed the popup already and reported its removal.
                if (!PopupNavigation.Instance.PopupStack.Contains(this))
                    return false;
                try
                {
                    PopupNavigation.Instance.RemovePageAsync(this, true);
                }
                catch (Exception)
                {
                }
                OnResultRemoved?.Invoke();

                return false;
            });
        }

        private async void ClickGestureRecognizer_Clicked(object sender, EventArgs e)
        {
            // Awaiting the removal means OnResultRemoved runs only after the popup has left the
            // stack.
            await PopupNavigation.Instance.RemovePageAsync(this, true);
            OnResultRemoved?.Invoke();
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            // The callback fires here before returning true to the popup library.
            OnResultRemoved?.Invoke();
            return true;
        }
    }
}
