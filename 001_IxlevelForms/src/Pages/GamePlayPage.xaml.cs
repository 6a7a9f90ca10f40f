using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using JalbeZo.Bases;
using JalbeZo.Helpers;

using Ixlevel.Forms.Extensions;
using IxlevelShared;

namespace Ixlevel.Forms.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GamePlayPage : BaseContentPage
	{
        #region Data
        bssGame _game;
        double scrollPos;
        #endregion

        public GamePlayPage (bssGame game)
		{
			InitializeComponent ();

            _game = game;

            // The view model receives the page itself so it can reach the Ref accessors below.
            this.BindingContext = new GamePlayVM(this, game);
		}

        #region People
        public StackLayout ProfileBox1Ref => ProfileBox1;
        public StackLayout ProfileBox2Ref => ProfileBox2;
        #endregion

        #region Title Updates
        /// <summary>
        /// Reference to the Scorebox stack page.
        /// </summary>
        public StackLayout ScoreBoxRef => ScoreBox;
        /// <summary>
        /// Reference to the Timer section of the Scorebox UI.
        /// </summary>
        public Label ScoreBoxTimerRef => ScoreBoxTimer;
        /// <summary>
        /// Reference to the Points (X:Y) section of the Scorebox UI.
        /// </summary>
        public Label ScoreBoxPointRef => ScoreBoxPoint;
        #endregion

        #region Communication with Server
        /// <summary>
        /// Delegate event to send packages down the chain to the server.
        /// </summary>
        public event Action<bssCommandPackage> OnPackageRelay;
        /// <summary>
        /// Method to update the badge counter on the title with the new unread count.
        /// </summary>
        /// <param name="badgeCount"></param>
        public void SetBadge(int badgeCount)
        {
            TopTitle.BadgeCount = badgeCount;
        }
        /// <summary>
        /// Method to call after the given package is sent.
        /// </summary>
        /// <param name="cp"></param>
        public void PackageRelay(bssCommandPackage cp)
        {
            // Does nothing when no handler is attached.
            OnPackageRelay?.Invoke(cp);
        }
        #endregion

        /// <summary>
        /// Returns reference to the Categores CollectionView
        /// </summary>
        /// <returns></returns>
        public CollectionView GetCategoriesView()
        {
            return cvCategories;
        }


        #region Page Indicator
        /// <summary>
        /// Stores the offset before updating because the non-Android path reads scrollPos rather
        /// than the event.
        /// </summary>
        private void cvCategories_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            scrollPos = e.HorizontalOffset;

            UpdatePageIndicator(e.FirstVisibleItemIndex);
        }

        public void ScrollToPage(int page)
        {
        }

        int lastIndex = -1;
        /// <summary>
        /// Recomputes the page indicator only when the page index changes. lastIndex starts at -1
        /// so the first call always updates, and it only moves forward when an update happens.
        /// </summary>
        public void UpdatePageIndicator(int firstVisibleItemIndex)
        {
            bool doUpdate = false;
            int index = 0;

            // On Android the first visible item index from the scroll event is used as the page
            // index. Other platforms derive it from the horizontal offset.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                if (firstVisibleItemIndex != lastIndex)
                {
                    lastIndex = firstVisibleItemIndex;
                    index = firstVisibleItemIndex;
                    doUpdate = true;
                }
            }
            else
            {
                // Truncating division of the offset by the VM's CellWidthTwo. For example, an
                // offset of 250 with a CellWidthTwo of 100 gives page 2.
                index = (int)(scrollPos / ((GamePlayVM)BindingContext).CellWidthTwo);
                if (index != lastIndex)
                {
                    lastIndex = index;
                    doUpdate = true;
                }
            }

            if (doUpdate == false)
            {
                return;
            }

            Log.Current.WriteLine("UpdatePageIndicator(" + index + " (Side: " + (index + 1) + "))");

            // The names are reversed from their use. The 0.25 value dims the pages that are not
            // showing, and 1 marks the active one.
            var selected = 0.25f;
            var notSelected = 1;

            // Update the label behind each button to match the content showing
            AutomationProperties.SetName(Indicator1,  Extension.Translate("IndicatorPage") + " 1" + (index.Equals(0) ? ", " + Extension.Translate("IndicatorActive") : "") +  " (" + _game.Categories[0].CategoryName + " + " + _game.Categories[1].CategoryName + ")");
            AutomationProperties.SetName(Indicator2, Extension.Translate("IndicatorPage") + " 2" + (index.Equals(1) ? ", " + Extension.Translate("IndicatorActive") : "") + " (" + _game.Categories[1].CategoryName + " + " + _game.Categories[2].CategoryName + ")");
            AutomationProperties.SetName(Indicator3, Extension.Translate("IndicatorPage") + " 3" + (index.Equals(2) ? ", " + Extension.Translate("IndicatorActive") : "") + " (" + _game.Categories[2].CategoryName + " + " + _game.Categories[3].CategoryName + ")");
            AutomationProperties.SetName(Indicator4, Extension.Translate("IndicatorPage") + " 4" + (index.Equals(3) ? ", " + Extension.Translate("IndicatorActive") : "") + " (" + _game.Categories[3].CategoryName + " + " + _game.Categories[4].CategoryName + ")");

            // Set the opacity of the associated label button to 1 and all the rest to .25f
            Indicator1.Opacity = selected;
            Indicator2.Opacity = selected;
            Indicator3.Opacity = selected;
            Indicator4.Opacity = selected;

            if (index.Equals(0))
            {
                Indicator1.Opacity = notSelected;
            }
            else if (index.Equals(1))
            {
                Indicator2.Opacity = notSelected;
            }
            else if (index.Equals(2))
            {
                Indicator3.Opacity = notSelected;
            }
            else if (index.Equals(3))
            {
                Indicator4.Opacity = notSelected;
            }

        }
        #endregion
    }
}
