/*
 * Draws one leaderboard row: a rank, a rounded avatar with an optional badge, the username, a
 * played text and a score. These sit on a fixed grid sized from the avatar size and the device
 * width. The constructor builds every view once. OnBindingContextChanged refills them from a
 * bssLeaderboardItemUI each time the cell is bound, so a reused cell shows its new row. Errors
 * while filling are logged rather than thrown.
 */
using System;
using Xamarin.Forms;
using IxlevelShared;
using Ixlevel.Forms.Helpers;
using FFImageLoading.Forms;
using Ixlevel.Forms.Classes.Cache;
using JalbeZo.Helpers;

namespace Ixlevel.Forms.Pages
{
    public class LeaderboardViewCell : ViewCell
    {
        public event Action<bssGame> OnRightClicked;
        public Grid Root;
        CachedImage imgAvatar { get; set; }
        Image imgMedal { get; set; }
        Label lblRank { get; set; }
        Label lblOpponent { get; set; }
        Label lblPlayed { get; set; }
        Label lblScore { get; set; }       

        public LeaderboardViewCell()
        {
            var padding = 10.0;
            var screenWidth = Settings.Current.DeviceWidth;
            var ppi = UtilIxlevel.Current.AvatarPPI;
            // One seventh of the avatar size; the three content rows take 3, 2 and 2 units, which
            // together equal the avatar height.
            var rowUnit = ppi / 7.0;
            // Avatar height plus 10 above and 10 below, matching the sum of the five rows.
            Height = ppi + (padding * 2.0);

            // set up the root grid
            Root = new Grid();
            Root.VerticalOptions = LayoutOptions.StartAndExpand;

            // Columns hold the rank, the padded avatar, the name and played text, and the score;
            // the third gets the width the others leave. With AvatarPPI 60 and width 400 that is
            // 45, 80 and 90 for rank, avatar and score, leaving 400 - 215 = 185. The int casts
            // drop fractions.
            Root.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition
                {
                    Width = (int)(UtilIxlevel.Current.AvatarPPI*0.75)
                },
                new ColumnDefinition
                {
                    Width = ppi + padding * 2.0
                },
                new ColumnDefinition
                {
                    Width = screenWidth - (ppi + padding * 2.0 + (int)(UtilIxlevel.Current.AvatarPPI*0.75)+(int)(UtilIxlevel.Current.AvatarPPI*1.5))
                },
                new ColumnDefinition
                {
                    Width = (int)(UtilIxlevel.Current.AvatarPPI*1.5)
                },
            };

            Root.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition
                {
                    Height = padding
                },
                new RowDefinition
                {
                    Height = 3.0 * rowUnit
                },
                new RowDefinition
                {
                    Height = 2.0 * rowUnit
                },
                new RowDefinition
                {
                    Height = 2.0 * rowUnit
                },
                new RowDefinition
                {
                    Height = padding
                }
            };

            Root.BackgroundColor = Color.FromHex("#2c2d2e");

            Root.Padding = new Thickness(0.0, 0.0, 0.0, 0.0);
            Root.ColumnSpacing = 0.0;
            Root.RowSpacing = 0.0;

            // set up the avatar image inside a rounded frame
            var frame = new Frame();
            frame.Padding = new Thickness(0.0);
            // Rounded corners plus clipping trim the square avatar to the frame's shape.
            frame.CornerRadius = (float)UtilIxlevel.Current.AvatarRounding;
            frame.IsClippedToBounds = true;
            frame.WidthRequest = UtilIxlevel.Current.AvatarPPI;
            frame.HeightRequest = UtilIxlevel.Current.AvatarPPI;

            frame.HorizontalOptions = LayoutOptions.Center;
            frame.VerticalOptions = LayoutOptions.Center;
            frame.BorderColor = Color.White;

            imgAvatar = new CachedImage();
            // Dynamic size
            imgAvatar.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
            imgAvatar.WidthRequest = UtilIxlevel.Current.AvatarPPI;
            imgAvatar.HeightRequest = UtilIxlevel.Current.AvatarPPI;
            // Cache
            imgAvatar.CacheKeyFactory = new CacheFactoryUser();
            // A remote placeholder image shows while the avatar loads.
            imgAvatar.LoadingPlaceholder = ImageSource.FromUri(new Uri("http://www.avatars.example/graphics/nopic.png"));

            frame.Content = imgAvatar;

            // Spans column 1 and content rows 1 to 3; the right and bottom arguments are
            // exclusive.
            Root.Children.Add(frame, 1, 2, 1, 4);


            // Shares the avatar's cell at its top left, so it overlays the avatar's corner; 25
            // wide with a 20 left margin on large devices, otherwise 20 wide with 15.
            imgMedal = new Image()
            {
                BackgroundColor = Color.Transparent,
                WidthRequest = UI.Current.IsSmallDevice ? 20 : UI.Current.IsLargeDevice ? 25 : 20,
                Margin = UI.Current.IsSmallDevice ? new Thickness(15.0, 0.0, 0.00, 0.0) : UI.Current.IsLargeDevice ? new Thickness(20.0, 0.0, 0.0, 0.0) : new Thickness(15.0, 0.0, 0.00, 0.0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Source = "plus"
            };
            Root.Children.Add(imgMedal, 1, 2, 1, 4);

            lblRank = new Label
            {
                Style = (Xamarin.Forms.Style)Xamarin.Forms.Application.Current.Resources["FontGameCardOpponent"],
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            // The rank is centered in column 0 across all three content rows.
            Root.Children.Add(lblRank, 0, 1, 1, 4);

            lblOpponent = new Label
            {
                Style = (Xamarin.Forms.Style)Xamarin.Forms.Application.Current.Resources["FontGameCardOpponent"],
            };
            // The username goes in column 2 of the first content row; the played text below spans
            // columns 2 and 3; the score is right-aligned in column 3 of the first row.
            Root.Children.Add(lblOpponent, 2, 1);

            lblPlayed = new Label
            {
                Style = (Xamarin.Forms.Style)Xamarin.Forms.Application.Current.Resources["FontGameCardPlayed"],
            };
            Root.Children.Add(lblPlayed, 2, 4, 2, 3);

            lblScore = new Label
            {
                Style = (Xamarin.Forms.Style)Xamarin.Forms.Application.Current.Resources["FontGameCardOpponent"],
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End,
                Padding = new Thickness(0, 0, 10, 0),
            };
            Root.Children.Add(lblScore, 3, 1);

            var borderTop = new BoxView() { HeightRequest = 1 };
            borderTop.BackgroundColor = Color.Red;

            borderTop.BackgroundColor = Color.FromHex("#3a3c3d");
            borderTop.VerticalOptions = LayoutOptions.Start;
            borderTop.Margin = new Thickness(0.0);
            // Both borders span the whole grid; one is pinned to the top edge and the other to the
            // bottom, drawing a 1-unit line along each edge of the row.
            Root.Children.Add(borderTop, 0, 4, 0, 5);

            var borderBottom = new BoxView() { HeightRequest = 1 };
            borderBottom.BackgroundColor = Color.FromHex("#1e1e1f");
            borderBottom.VerticalOptions = LayoutOptions.End;
            borderBottom.Margin = new Thickness(0.0);
            Root.Children.Add(borderBottom, 0, 4, 0, 5);

            View = Root;
        }

        protected override void OnBindingContextChanged()
        {
            try
            {
                // Cleared first so a reused cell does not keep the previous row's avatar, even
                // when the new context is not a leaderboard item.
                imgAvatar.Source = null;

                // Any other binding context returns here and leaves the labels as they were; the
                // finally block still makes the base call.
                var item = BindingContext as bssLeaderboardItemUI;
                if (item == null)
                    return;

                imgMedal.IsVisible = item.IsUserPlus;
                lblRank.Text = item.PositionUI;
                lblOpponent.Text = item.Username;
                lblPlayed.Text = item.PlayedUI;
                lblScore.Text = item.StaminaUI;

                // The avatar comes last, so a photo address that is no valid URI leaves the row's
                // texts filled in.
                imgAvatar.Source = ImageSource.FromUri(new Uri(UtilIxlevel.Current.GetPhotoUrl(item.Photo, "Profile")));
            }
            catch (Exception ex)
            {
                Log.Current.Exception(ex);
            }
            finally
            {
                // Runs on every path, including the early return and after a logged exception.
                base.OnBindingContextChanged();
            }
        }
    }
}
