/*
 * Shows a leaderboard list whose view model gets this page instance, tracks the list's vertical
 * scroll offset, and lets callers scroll to an entry. Tapping close raises OnCloseClicked. As each
 * row appears or disappears, its bound item's visibility flag is updated, and the signed-in user's
 * row spins once about its X axis when it appears.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalbeZo.Bases;
using IxlevelShared;
using Ixlevel.Forms.Pages;
using JalbeZo.Helpers;
using Ixlevel.Forms.Helpers;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeaderboardsPage : BaseContentPage
    {
        /// <summary>
        /// Latest vertical offset of lvFriends, overwritten on every Scrolled event.
        /// </summary>
        public double ScrolledY;

        public LeaderboardsPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so named controls such as lvFriends already exist
            // when the view model is built.
            BindingContext = new LeaderboardsVM(this);
        }

        public event Action<string> OnCloseClicked;

        public void Close_Clicked(object sender, EventArgs args)
        {
            // Raised with an empty string; with no subscribers nothing happens.
            OnCloseClicked?.Invoke("");
        }

        public void ScrollToEntry(bssLeaderboardItem entry, ScrollToPosition position = ScrollToPosition.Start, bool animated = false)
        {
            lvFriends.ScrollTo(entry, position, animated);
        }

        private void lvFriends_Scrolled(object sender, ScrolledEventArgs e)
        {
            ScrolledY = e.ScrollY;
        }

        async void ViewCell_Appearing(object sender, EventArgs e)
        {
            try
            {
                var cell = (LeaderboardViewCell)sender;
                var item = (bssLeaderboardItemUI)cell.BindingContext;
                item.IsVisibleList = true;
                if (item.UserId == Session.Current.User.UserId)
                {
                    var root = cell.Root;
                    if (root != null)
                    {
                        uint duration = 1000;
                        Easing sinInOut = Easing.SinInOut;
                        // The spin runs for 1000 ms, ending just short of a full turn. RotationX
                        // is then reset to 0, so each later appearance starts its spin from zero.
                        await root.RotateXTo(359.999, duration, sinInOut);
                        root.RotationX = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a cast or session lookup throwing, is logged instead of
                // escaping the async void handler.
                Log.Current.Exception(ex, "");
            }
        }

        void LeaderboardViewCell_Disappearing(object sender, EventArgs e)
        {
            try
            {
                // A failed cast or missing binding context is silently ignored here.
                var item = (bssLeaderboardItemUI)((ViewCell)sender).BindingContext;
                item.IsVisibleList = false;
            }
            catch (Exception)
            {
            }
        }
    }
}
