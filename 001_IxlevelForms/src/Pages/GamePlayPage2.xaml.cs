using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using IxlevelShared;
using JalbeZo.Bases;
using JalbeZo.Helpers;
using Extension = Ixlevel.Forms.Extensions.Extension;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Pages/Test/Timing/GamePlayPage2.xaml")]
    public partial class GamePlayPage2 : BaseContentPage
    {
        private bssGame _game;
        /// <summary>
        /// Listeners receive each command package passed to PackageRelay. Nothing happens if none
        /// are attached.
        /// </summary>
        public event Action<bssCommandPackage> OnPackageRelay;

        private double scrollPos;

        private int lastIndex = -1;

        public GamePlayPage2(bssGame game)
        {
            InitializeComponent();
            _game = game;

            Timing.Current.Start("GamePageCreateVM");
            BindingContext = new GamePlayVM2(this, game);
            Timing.Current.Stop("GamePageCreateVM");

        }
                
        public StackLayout ProfileBox1Ref => ProfileBox1;
        public StackLayout ProfileBox2Ref => ProfileBox2;
        public StackLayout ScoreBoxRef => ScoreBox;
        public Label ScoreBoxTimerRef => ScoreBoxTimer;
        public Label ScoreBoxPointRef => ScoreBoxPoint;
       
       
        public void SetBadge(int badgeCount)
        {
            TopTitle.BadgeCount = badgeCount;
        }

        public void PackageRelay(bssCommandPackage cp)
        {
            OnPackageRelay?.Invoke(cp);
        }

        public CollectionView GetCategoriesView() => cvCategories;

        private void cvCategories_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // The offset is stored before updating because the non-Android branch reads it instead
            // of the event's index.
            scrollPos = e.HorizontalOffset;
            UpdatePageIndicator(e.FirstVisibleItemIndex);
        }

        public void ScrollToPage(int page)
        {

        }

        public void UpdatePageIndicator(int firstVisibleItemIndex)
        {
            bool ready = false;
            int actualIndex = 0;

            // On Android the first visible item index is used as the page directly. Other
            // platforms ignore it and use the stored scroll offset.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // lastIndex starts at -1, so the first call always updates. Later calls do nothing
                // unless the page changes, which avoids rewriting names and opacities on every
                // scroll event.
                if (firstVisibleItemIndex != lastIndex)
                {
                    lastIndex = firstVisibleItemIndex;
                    actualIndex = firstVisibleItemIndex;
                    ready = true;
                }
            }
            else
            {
                // Other platforms derive the page from the horizontal offset divided by
                // CellWidthTwo, truncated toward zero. For example, an offset of 250 with a cell
                // width of 100 gives page 2. Zero, negative or non-finite results depend on the
                // width value.
                var newIndex = (int)(scrollPos / ((GamePlayVM2)BindingContext).CellWidthTwo);

                if (newIndex != lastIndex)
                {
                    lastIndex = newIndex;
                    ready = true;
                    actualIndex = newIndex;
                }
            }

            if (ready)
            {

                Log.Current.WriteLine("UpdatePageIndicator(" + actualIndex + " (Side: " + (actualIndex + 1) + "))");

                var i = 0.25f;
                var a = 1f;


                // Each indicator covers two neighbouring categories, so page n names categories
                // n-1 and n. Four pages read indices 0 through 4, and this needs at least five
                // categories.
                AutomationProperties.SetName(Indicator1, Extension.Translate("IndicatorPage") + " 1" + (actualIndex.Equals(0) ? ", " + Extension.Translate("IndicatorActive") : "") + " (" + _game.Categories[0].CategoryName + " + " + _game.Categories[1].CategoryName + ")");
                AutomationProperties.SetName(Indicator2, Extension.Translate("IndicatorPage") + " 2" + (actualIndex.Equals(1) ? ", " + Extension.Translate("IndicatorActive") : "") + " (" + _game.Categories[1].CategoryName + " + " + _game.Categories[2].CategoryName + ")");
                AutomationProperties.SetName(Indicator3, Extension.Translate("IndicatorPage") + " 3" + (actualIndex.Equals(2) ? ", " + Extension.Translate("IndicatorActive") : "") + " (" + _game.Categories[2].CategoryName + " + " + _game.Categories[3].CategoryName + ")");
                AutomationProperties.SetName(Indicator4, Extension.Translate("IndicatorPage") + " 4" + (actualIndex.Equals(3) ? ", " + Extension.Translate("IndicatorActive") : "") + " (" + _game.Categories[3].CategoryName + " + " + _game.Categories[4].CategoryName + ")");


                // Dim all four first and then brighten only the active one. An index outside 0 to
                // 3 leaves every indicator dimmed.
                Indicator1.Opacity = i;
                Indicator2.Opacity = i;
                Indicator3.Opacity = i;
                Indicator4.Opacity = i;


                if (actualIndex.Equals(0))
                {
                    Indicator1.Opacity = a;
                }
                else if (actualIndex.Equals(1))
                {
                    Indicator2.Opacity = a;
                }
                else if (actualIndex.Equals(2))
                {
                    Indicator3.Opacity = a;
                }
                else if (actualIndex.Equals(3))
                {
                    Indicator4.Opacity = a;
                }
            }

        }
    }


}
