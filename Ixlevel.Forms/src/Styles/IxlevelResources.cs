/*
 * Fills a Xamarin.Forms resource dictionary with device-dependent sizes, fonts, margins and grid
 * layouts that markup can look up by key. The constructor only hands Init to the main thread. Init
 * reads the display metrics once, converts them to device-independent units, and derives each size
 * either from the screen width or from the device class reported by UI.Current. Avatar and font
 * sizes are also written into UtilIxlevel.Current, and later grid and cell sizes read the avatar
 * size back from there. GetCols, GetRows and GetDouble turn grid strings into definitions and pick
 * one of four values by device class.
 */
using System;
using System.Globalization;
using JalbeZo.Helpers;
using Ixlevel.Forms.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Ixlevel.Forms.Styles
{
    public class IxlevelResources : ResourceDictionary
    {
        /// <summary>
        /// Init is passed to the main thread, so when the constructor runs off that thread the keys
        /// exist only after Init has run. The catch covers the scheduling call; an exception raised
        /// inside Init after it was queued does not reach it.
        /// </summary>
        public IxlevelResources()
        {

            try
            {
                MainThread.BeginInvokeOnMainThread(Init);
            }
            catch (Exception ex)
            {
                Log.Current.Exception(ex);
            }
        }

        /// <summary>
        /// Parses a comma-separated grid string with the Forms type converter under the invariant
        /// culture. For example, "10,4*,7*,4*,10" gives five columns: two fixed 10-unit edges and
        /// three star columns shared in the ratio 4:7:4.
        /// </summary>
        ColumnDefinitionCollection GetCols(string cols)
        {
            return (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(cols);
        }

        RowDefinitionCollection GetRows(string rows)
        {
            return (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(rows);
        }
        /// <summary>
        /// iPad is tested before large and small, so an iPad that also counts as large gets the
        /// ipad value. For example, GetDouble(50, 75, 75, 110) gives 110 on iPad, 75 on a large
        /// device, 50 on a small one and 75 otherwise.
        /// </summary>
        double GetDouble(double small, double normal, double large, double ipad)
        {
            if (UI.Current.IsIpad)
                return ipad;
            if (UI.Current.IsLargeDevice)
                return large;
            if (UI.Current.IsSmallDevice)
                return small;
            return normal;
        }

        /// <summary>
        /// Every key is added exactly once, and ResourceDictionary.Add rejects a key that is
        /// already present, so Init must run only once per instance.
        /// </summary>
        void Init()
        {
            Log.Current.WriteLine("Initializing IxlevelResources class!");
            // Holds the time Init ran, formatted in the current culture; the key's presence shows
            // that Init has completed at least this far.
            Add("IxlevelResourcesInit", DateTime.Now.ToString());

            DisplayInfo displayInfo = DeviceDisplay.MainDisplayInfo;
            double deviceWidth = 0;
            double deviceHeight = 0;
            // Pixels divided by density give device-independent units; for example, 1080 pixels at
            // density 3 give a width of 360.
            deviceWidth = displayInfo.Width / displayInfo.Density;
            deviceHeight = displayInfo.Height / displayInfo.Density;
            Add("DeviceDensity", displayInfo.Density);
            Add("DeviceWidth", deviceWidth);
            Add("DeviceHeight", deviceHeight);

            double widthBorder = 20;
            // Removes a 20-unit border on each side and splits the rest 35/65; a width of 360
            // leaves 320, giving 112 and 208.
            double widthLeft = (deviceWidth - 2 * widthBorder) * 0.35;
            double widthRight = (deviceWidth - 2 * widthBorder) * 0.65;

            Add("FormsLeftWidth", widthLeft);
            Add("FormsRightWidth", widthRight);

            // This is the same quantity as deviceWidth, so every avatar size below is a fraction
            // of the screen width; at width 360, AvatarPPI is 54, small 36, large 108 and chat
            // about 119.9.
            double ppi = displayInfo.Width / displayInfo.Density;
            Add("IsSmallDevice", UI.Current.IsSmallDevice);
            Add("IsSmallDeviceNot", !UI.Current.IsSmallDevice);
            // Negated copies are stored so markup can use either sense directly; IsStandardDevice
            // is true only when the device is neither small nor large.
            Add("IsStandardDevice", !UI.Current.IsSmallDevice && !UI.Current.IsLargeDevice);
            Add("IsLargeDevice", UI.Current.IsLargeDevice);
            Add("IsLargeDeviceNot", !UI.Current.IsLargeDevice);
            // These UtilIxlevel values must be set before the grid and cell sizes below, because
            // those read AvatarPPI back.
            UtilIxlevel.Current.AvatarSmallPPI = ppi * 0.1;
            UtilIxlevel.Current.AvatarPPI = ppi * 0.15;
            UtilIxlevel.Current.AvatarLargePPI = ppi * 0.3;
            UtilIxlevel.Current.AvatarFullPPI = ppi;
            UtilIxlevel.Current.AvatarChatPPI = ppi * 0.333;

            UtilIxlevel.Current.AvatarSmallRounding = UI.Current.IsSmallDevice ? 10 : 15;
            UtilIxlevel.Current.AvatarRounding = UI.Current.IsSmallDevice ? 10 : 15;
            UtilIxlevel.Current.AvatarLargeRounding = UI.Current.IsSmallDevice ? 15 : 20;
            UtilIxlevel.Current.AvatarFullRounding = UI.Current.IsSmallDevice ? 20 : 25;
            UtilIxlevel.Current.AvatarChatRounding = UI.Current.IsSmallDevice ? 10 : 15;

            Add("AvatarSmall", UtilIxlevel.Current.AvatarSmallPPI);
            Add("Avatar", UtilIxlevel.Current.AvatarPPI);
            Add("AvatarLarge", UtilIxlevel.Current.AvatarLargePPI);
            Add("AvatarFull", UtilIxlevel.Current.AvatarFullPPI);
            Add("AvatarChat", UtilIxlevel.Current.AvatarChatPPI);

            // These repeat the rounding choices just written to UtilIxlevel, cast to double;
            // changing one set does not change the other.
            Add("AvatarSmallRounding", (double)(UI.Current.IsSmallDevice ? 10 : 15));
            Add("AvatarRounding", (double)(UI.Current.IsSmallDevice ? 10 : 15));
            Add("AvatarLargeRounding", (double)(UI.Current.IsSmallDevice ? 15 : 20));
            Add("AvatarFullRounding", (double)(UI.Current.IsSmallDevice ? 20 : 25));
            Add("AvatarChatRounding", (double)(UI.Current.IsSmallDevice ? 10 : 15));

            // Only a large device gets 25; small and standard devices both get 20, and the two
            // margins below follow the same pattern.
            Add("UserPlusMedalWidth", (float)(UI.Current.IsSmallDevice ? 20 : UI.Current.IsLargeDevice ? 25 : 20));
            Add("UserPlusMedalMargin", UI.Current.IsSmallDevice ? new Thickness(15, 0, 0, 0) : UI.Current.IsLargeDevice ? new Thickness(20, 0, 0, 0) : new Thickness(15, 0, 0, 0));
            Add("UserPlusMedalMarginLeaderboards", UI.Current.IsSmallDevice ? new Thickness(8, 0, 0, 0) : UI.Current.IsLargeDevice ? new Thickness(10, 0, 0, 0) : new Thickness(8, 0, 0, 0));

            // The alert is 80% of the width on phones and 60% on iPad, with a height of three
            // quarters of that width; at width 360 that is 288 by 216.
            if (!UI.Current.IsIpad)
            {
                Add("PopupAlertWidth", deviceWidth * 0.8);
                Add("PopupAlertHeight", deviceWidth * 0.8 * 0.75);
            }
            else
            {
                Add("PopupAlertWidth", deviceWidth * 0.6);
                Add("PopupAlertHeight", deviceWidth * 0.6 * 0.75);
            }

            Add("PopupGameConfirmWidth", deviceWidth * 0.8);
            Add("PopupGameConfirmHeight", deviceWidth * 0.8 * 1.25);

            if (!UI.Current.IsIpad)
            {
                Add("PopupGameCardWidth", deviceWidth * 0.85);
                Add("PopupGameCardHeight", deviceWidth * 0.85 * 1.15);
            }
            else
            {
                Add("PopupGameCardWidth", deviceWidth * 0.75);
                Add("PopupGameCardHeight", deviceWidth * 0.75 * 1.15);
            }

            if (!UI.Current.IsIpad)
            {
                Add("PopupGameCardResultWidth", deviceWidth * 0.6);
                Add("PopupGameCardResultHeight", deviceWidth * 0.6 * 0.75);
            }
            else
            {
                Add("PopupGameCardResultWidth", deviceWidth * 0.5);
                Add("PopupGameCardResultHeight", deviceWidth * 0.5 * 0.6);
            }


            Add("PopupNotificationWidth", deviceWidth * 0.9);
            // The avatar plus 20 above and 20 below; an AvatarPPI of 54 gives 94.
            Add("PopupNotificationHeight", UtilIxlevel.Current.AvatarPPI + 20 + 20);

            Add("PopupGameOverWidth", deviceWidth * 0.55);
            Add("PopupGameOverHeight", deviceWidth * 0.55 * 0.8);

            Add("GridLeaderboardSelectorCols", GetCols("10,4*,7*,4*,10"));
            Add("GridLeaderboardSelectorRows", GetRows(UI.Current.IsIpad ? "48" : "38"));

            if (UI.Current.IsSmallDevice)
                Add("GridMainButtonsCols", GetCols("3*, 3*, 4*"));
            else
                Add("GridMainButtonsCols", GetCols("4*, 3*, 4*"));

            Add("GridMainButtonsRows", GetRows(UI.Current.IsIpad ? "48" : "38"));

            // The avatar size is truncated to an int before joining the string, so an AvatarPPI of
            // 54 gives "74, *": a fixed avatar column and a star column for the rest.
            var gridDef = GetCols(((int)UtilIxlevel.Current.AvatarPPI + 20) + ", *");

            Add("PopupNotificationColumnDefinitions", gridDef);
            // Formatting with the invariant culture keeps a dot as the decimal separator; a
            // comma-decimal culture would turn 74.3 into "74,3", which the parser would read as
            // two rows.
            Add("PopupNotificationRowDefinitions", GetRows((UtilIxlevel.Current.AvatarPPI + 20).ToString(CultureInfo.InvariantCulture) + ", 20"));

            // With AvatarPPI 54 this parses "40, 64, *, 81": two fixed leading columns, a star
            // column and a fixed trailing column.
            Add("GridColumnDefinitionsLeaderboard", GetCols(((int)(UtilIxlevel.Current.AvatarPPI * 0.75)) + ", " + ((int)(UtilIxlevel.Current.AvatarPPI + 10)) + ", *, " + ((int)(UtilIxlevel.Current.AvatarPPI * 1.5))));
            Add("GridColumnDefinitionsFriends", GetCols(((int)(UtilIxlevel.Current.AvatarPPI + 10)) + ", *"));
            Add("ArrowFrameCornerRadius", (float)(UI.Current.IsSmallDevice ? 7 : UI.Current.IsLargeDevice ? 15 : 12));
            Add("ArrowFrameMargin", UI.Current.IsSmallDevice ? new Thickness(0, 0, -15, 0) : UI.Current.IsLargeDevice ? new Thickness(0, 0, -20, 0) : new Thickness(0, 0, -20, 0));
            Add("ArrowLabelPadding", UI.Current.IsSmallDevice ? new Thickness(10, 3, 20, 4) : UI.Current.IsLargeDevice ? new Thickness(15, 5, 25, 8) : new Thickness(10, 3, 25, 5));

            var tpad = 10;


            // Here the small check comes before the iPad check, unlike GetDouble, so a device
            // reported as both small and iPad gets 30.
            Add("GameGroupHeaderHeight", (double)(UI.Current.IsSmallDevice ? 30 : UI.Current.IsIpad ? 50 : 35));
            Add("GameCellHeight", UtilIxlevel.Current.AvatarPPI + 2 * tpad);
            // Same value as GameCellHeight but truncated and stored as an int rather than a
            // double; with AvatarPPI 54 both are 74.
            Add("LeaderboardCellHeight", (int)(UtilIxlevel.Current.AvatarPPI + 2 * tpad));

            var gameGridCols = new ColumnDefinitionCollection();

            // The three fixed columns always add up to deviceWidth: the avatar plus padding, the
            // remainder, and a 60-unit column on small devices or 80 otherwise. At width 360 on a
            // small device: 74, 226 and 60.
            if (UI.Current.IsSmallDevice)
            {
                double remWidth = deviceWidth;
                remWidth -= UtilIxlevel.Current.AvatarPPI + 2 * tpad;
                remWidth -= 60;
                gameGridCols.Add(new ColumnDefinition { Width = UtilIxlevel.Current.AvatarPPI + 2 * tpad });
                gameGridCols.Add(new ColumnDefinition { Width = remWidth });
                gameGridCols.Add(new ColumnDefinition { Width = 60 });
            }
            else
            {
                double remWidth = deviceWidth;
                remWidth -= UtilIxlevel.Current.AvatarPPI + 2 * tpad;
                remWidth -= 80;
                gameGridCols.Add(new ColumnDefinition { Width = UtilIxlevel.Current.AvatarPPI + 2 * tpad });
                gameGridCols.Add(new ColumnDefinition { Width = remWidth });
                gameGridCols.Add(new ColumnDefinition { Width = 80 });
            }

            Add("GridColumnDefinitionsGame", gameGridCols);

            // Three rows in the ratio 3:2:2 that add up to exactly AvatarPPI; with 54 they are
            // about 23.1, 15.4 and 15.4, leaving the 2 * tpad of the cell height outside the rows.
            var sep = UtilIxlevel.Current.AvatarPPI / 7;

            var gameGridRows = new RowDefinitionCollection();
            gameGridRows.Add(new RowDefinition { Height = (GridLength)(sep * 3) });
            gameGridRows.Add(new RowDefinition { Height = (GridLength)(sep * 2) });
            gameGridRows.Add(new RowDefinition { Height = (GridLength)(sep * 2) });

            Add("GridRowDefinitionsGame", gameGridRows);

            // Fixed avatar-plus-10 columns at both ends with two equal star columns sharing the
            // middle.
            var cols = new ColumnDefinitionCollection();
            cols.Add(new ColumnDefinition { Width = UtilIxlevel.Current.AvatarPPI + 10 });
            cols.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            cols.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            cols.Add(new ColumnDefinition { Width = UtilIxlevel.Current.AvatarPPI + 10 });

            Add("GridColumnDefinitionsGameHeader", cols);
            Add("GridGameHeaderHeight", UtilIxlevel.Current.AvatarPPI + 10);

            var buttonHeight = GetDouble(50, 75, 75, 110);
            Add("GameButtonHeight", buttonHeight);
            double categoryHeight = UI.Current.IsSmallDevice ? 30 : 40;

            Add("GameCategoryHeight", categoryHeight);

            // Room for one category row plus five buttons: 40 + 5 * 75 = 415 on a standard device,
            // 30 + 5 * 50 = 280 on a small one, 40 + 5 * 110 = 590 on a non-small iPad.
            Add("GameCategoriesTotalHeight", categoryHeight + 5 * buttonHeight);

            // The iOS and Android branches add identical values; the remaining branch differs only
            // in FontSizeLarge, using 19 instead of 18.5 for standard devices.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                Add("FontSizeMicro", (double)(UI.Current.IsSmallDevice ? 9 : UI.Current.IsLargeDevice ? 16 : 11));
                Add("FontSizeSmall", (double)(UI.Current.IsSmallDevice ? 11 : UI.Current.IsLargeDevice ? 21 : 13));
                Add("FontSize", (double)(UI.Current.IsSmallDevice ? 13 : UI.Current.IsLargeDevice ? 25 : 16));
                Add("FontSizeLarge", (double)(UI.Current.IsSmallDevice ? 16 : UI.Current.IsLargeDevice ? 31 : 18.5));
                Add("FontSizeXLarge", (double)(UI.Current.IsSmallDevice ? 19 : UI.Current.IsLargeDevice ? 38 : 22));
                Add("FontSizeXXLarge", (double)(UI.Current.IsSmallDevice ? 23 : UI.Current.IsLargeDevice ? 47 : 26));
            }
            else if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                Add("FontSizeMicro", (double)(UI.Current.IsSmallDevice ? 9 : UI.Current.IsLargeDevice ? 16 : 11));
                Add("FontSizeSmall", (double)(UI.Current.IsSmallDevice ? 11 : UI.Current.IsLargeDevice ? 21 : 13));
                Add("FontSize", (double)(UI.Current.IsSmallDevice ? 13 : UI.Current.IsLargeDevice ? 25 : 16));
                Add("FontSizeLarge", (double)(UI.Current.IsSmallDevice ? 16 : UI.Current.IsLargeDevice ? 31 : 18.5));
                Add("FontSizeXLarge", (double)(UI.Current.IsSmallDevice ? 19 : UI.Current.IsLargeDevice ? 38 : 22));
                Add("FontSizeXXLarge", (double)(UI.Current.IsSmallDevice ? 23 : UI.Current.IsLargeDevice ? 47 : 26));
            }
            else
            {
                Add("FontSizeMicro", (double)(UI.Current.IsSmallDevice ? 9 : UI.Current.IsLargeDevice ? 16 : 11));
                Add("FontSizeSmall", (double)(UI.Current.IsSmallDevice ? 11 : UI.Current.IsLargeDevice ? 21 : 13));
                Add("FontSize", (double)(UI.Current.IsSmallDevice ? 13 : UI.Current.IsLargeDevice ? 25 : 16));
                Add("FontSizeLarge", (double)(UI.Current.IsSmallDevice ? 16 : UI.Current.IsLargeDevice ? 31 : 19));
                Add("FontSizeXLarge", (double)(UI.Current.IsSmallDevice ? 19 : UI.Current.IsLargeDevice ? 38 : 22));
                Add("FontSizeXXLarge", (double)(UI.Current.IsSmallDevice ? 23 : UI.Current.IsLargeDevice ? 47 : 26));
            }
            // These UtilIxlevel font sizes are separate values from the dictionary font keys above
            // and do not match them. Changing one set does not change the other.
            UtilIxlevel.Current.FontSizeMicro = UI.Current.IsSmallDevice ? 8 : UI.Current.IsLargeDevice ? 16 : 8;
            UtilIxlevel.Current.FontSizeSmall = UI.Current.IsSmallDevice ? 9 : UI.Current.IsLargeDevice ? 22 : 11;
            UtilIxlevel.Current.FontSize = UI.Current.IsSmallDevice ? 12 : UI.Current.IsLargeDevice ? 28 : 16;
            UtilIxlevel.Current.FontSizeLarge = UI.Current.IsSmallDevice ? 14 : UI.Current.IsLargeDevice ? 35 : 18;
            UtilIxlevel.Current.FontSizeXLarge = UI.Current.IsSmallDevice ? 17 : UI.Current.IsLargeDevice ? 44 : 22;
            UtilIxlevel.Current.FontSizeXXLarge = UI.Current.IsSmallDevice ? 20 : UI.Current.IsLargeDevice ? 50 : 25;


            // Icon font sizes follow GetDouble's order, so an iPad gets 25, the same as a standard
            // phone, rather than the large value of 30.
            Add("FontSizeIcons", GetDouble(20, 25, 30, 25));
            Add("FontSizeIconsSmall", GetDouble(10, 13, 15, 13));


            // Whatever UI.Current.GetDeviceInfo returns is stored as is under this key.
            Add("DeviceInfo", UI.Current.GetDeviceInfo());


            // iPad gets fixed icon sizes of 24 by 20, smaller than the 30 by 25 used on standard
            // and large phones.
            if (UI.Current.IsIpad)
            {
                Add("IconSizeWidth", 24d);
                Add("IconSizeHeight", 20d);
                Add("IconSizeSmallWidth", 12d);
                Add("IconSizeSmallHeight", 10d);
            }
            else
            {
                Add("IconSizeWidth", (double)(UI.Current.IsSmallDevice ? 26 : 30));
                Add("IconSizeHeight", (double)(UI.Current.IsSmallDevice ? 23 : 25));
                Add("IconSizeSmallWidth", (double)(UI.Current.IsSmallDevice ? 13 : 15));
                Add("IconSizeSmallHeight", (double)(UI.Current.IsSmallDevice ? 12 : 13));
            }
            Add("IconArrowCornerSize", (double)(UI.Current.IsSmallDevice ? 14 : 18));
            Add("GigaIconSize", (double)(UI.Current.IsSmallDevice ? 60 : 75));

            Add("PermissionSpacing", (double)(UI.Current.IsSmallDevice ? 10 : 20));
            // A single-argument Thickness applies the same padding to all four sides: 20 on small
            // devices, 40 otherwise.
            Add("PermissionPadding", new Thickness(UI.Current.IsSmallDevice ? 20 : 40));

            Add("ProfileBoxPadding", new Thickness((UI.Current.IsIpad ? 5 : 0)));

            // Six rows: two fixed header rows, a star row that takes the leftover height, a 1-unit
            // row, and two fixed bottom rows. The iPad sizes are exactly double the phone sizes
            // except the 1-unit row, so fixed rows total 451 on iPad and 226 on phones.
            var rows = new RowDefinitionCollection();
            if (UI.Current.IsIpad)
            {
                rows.Add(new RowDefinition { Height = new GridLength(60) });
                rows.Add(new RowDefinition { Height = new GridLength(70) });
                rows.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                rows.Add(new RowDefinition { Height = new GridLength(1) });
                rows.Add(new RowDefinition { Height = new GridLength(220) });
                rows.Add(new RowDefinition { Height = new GridLength(100) });
            }
            else
            {
                rows.Add(new RowDefinition { Height = new GridLength(30) });
                rows.Add(new RowDefinition { Height = new GridLength(35) });
                rows.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                rows.Add(new RowDefinition { Height = new GridLength(1) });
                rows.Add(new RowDefinition { Height = new GridLength(110) });
                rows.Add(new RowDefinition { Height = new GridLength(50) });
            }
            Add("PopupGameCardRowDefinitions", rows);
        }
    }
}
