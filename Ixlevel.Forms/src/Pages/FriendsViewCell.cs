using System;
using FFImageLoading.Forms;
using Ixlevel.Forms.Classes.Cache;
using Ixlevel.Forms.Extensions;
using Ixlevel.Forms.Helpers;
using JalbeZo.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Ixlevel.Forms.Pages
{
    public class FriendsViewCell : ViewCell
    {
        private Grid root;

        public CachedImage imgAvatar { get; set; }
        public Image imgMedal { get; set; }

        public Label lblOpponent { get; set; }
        public Label lblPlayed { get; set; }
        public Label lblStatus { get; set; }
        public Label lblType { get; set; }

        public Frame frmArrow { get; set; }
        public Label lblArrow { get; set; }

        public Label lblMoves { get; set; }

        public Frame frmBadge { get; set; }
        public Grid gridBadge { get; set; }
        public Label lblBadge { get; set; }

        // right click context
        public MenuItem ctxMenu { get; set; }

        public IxlevelShared.bssGame CurrentGame { get; set; }
        public event Action<IxlevelShared.bssGame> OnRightClicked;

        public FriendsViewCell()
        {
            // What is our devicewidth in WIDTH
            var widthDevice = Settings.Current.DeviceWidth;
            // Calculate the very height we require for one line
            var heightDevice = Settings.Current.DeviceHeight;
            // Set the padding we want between the edges
            var padding = 10.0;
            // Add up the height based on devicewith
            Height = UtilIxlevel.Current.AvatarPPI + (padding * 2); // padding around top

            // Height of a single height
            var heightRow = UtilIxlevel.Current.AvatarPPI / 7.0;

            root = new Grid();
            root.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = UtilIxlevel.Current.AvatarPPI + (padding * 2) }, // avatar
                new ColumnDefinition { Width = widthDevice - (UtilIxlevel.Current.AvatarPPI + (padding * 2) + 80) }, // text
                new ColumnDefinition { Width = 80 }, // game type desc
            };

            root.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition{ Height = padding }, // padding
                new RowDefinition { Height = 3 * heightRow }, // opponent
                new RowDefinition { Height = 2 * heightRow }, // played
                new RowDefinition { Height = 2 * heightRow }, // status
                new RowDefinition { Height = padding }, // padding
            };

            root.BackgroundColor = Xamarin.Forms.Color.FromHex("#2c2d2e");
            root.Padding = new Thickness(0, 0, 0, 0);
            root.ColumnSpacing = 0;
            root.RowSpacing = 0;

            var avatarFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = (float)UtilIxlevel.Current.AvatarRounding,
                IsClippedToBounds = true,
                WidthRequest = UtilIxlevel.Current.AvatarPPI,
                HeightRequest = UtilIxlevel.Current.AvatarPPI,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BorderColor = Color.White,
                Content = imgAvatar = new CachedImage
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    WidthRequest = UtilIxlevel.Current.AvatarPPI,
                    HeightRequest = UtilIxlevel.Current.AvatarPPI,
                    CacheKeyFactory = new CacheFactoryUser(),
                    LoadingPlaceholder = Xamarin.Forms.ImageSource.FromUri(new System.Uri(@"http://www.cdn.example/graphics/nopic.png"))
                }
            };
            root.Children.Add(avatarFrame, 0, 1, 1, 4);

            root.Children.Add(imgMedal = new Image
            {
                BackgroundColor = Xamarin.Forms.Color.Transparent,
                WidthRequest = UI.Current.IsSmallDevice ? 20 : UI.Current.IsLargeDevice ? 25 : 20,
                Margin = (UI.Current.IsSmallDevice) ? new Thickness(15, 0, 0, 0) : UI.Current.IsLargeDevice ? new Thickness(20, 0, 0, 0) : new Thickness(15, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Source = "plus",
            }, 0, 1, 1, 4);

            root.Children.Add(frmBadge = new Frame
            {
                BackgroundColor = Xamarin.Forms.Color.Transparent,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                CornerRadius = 10,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0),
                Content = gridBadge = new Grid()
                {
                    Children = {
                        new Path {
                            Fill = Brush.Red,
                            Stroke = Brush.White,
                            StrokeThickness = 1,
                            Data = new GeometryGroup {
                                Children = {
                                    new EllipseGeometry {
                                        // center of circle
                                        Center = new Point(UI.Current.IsSmallDevice ? 11 : UI.Current.IsLargeDevice ? 16 : 12,UI.Current.IsSmallDevice ? 11 : UI.Current.IsLargeDevice ? 16 : 12),
                                        // radius in the x and y direction
                                        RadiusX = UI.Current.IsSmallDevice ? 10 : UI.Current.IsLargeDevice ? 17 : 11,
                                        RadiusY = UI.Current.IsSmallDevice ? 10 : UI.Current.IsLargeDevice ? 17 : 11,
                                    },
                                }
                            }
                        },
                        (lblBadge = new Label()
                        {
                            HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                            VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                            TextColor = Xamarin.Forms.Color.White,
                            Style = (Style)Application.Current.Resources["FontUnread"],
                        })
                    }
                }
            }, 0, 1, 1, 4);

            // opponent name
            root.Children.Add(lblOpponent = new Label()
            {
                Style = (Style)Application.Current.Resources["FontGameCardOpponent"],
            }, 1, 1);

            // last played text
            root.Children.Add(lblPlayed = new Label()
            {
                Style = (Style)Application.Current.Resources["FontGameCardPlayed"],
            }, 1, 3, 2, 3);

            // status text
            root.Children.Add(lblStatus = new Label()
            {
                Style = (Style)Application.Current.Resources["FontGameCardStatus"],
            }, 1, 3, 3, 4);

            // game setup desc
            root.Children.Add(lblType = new Label()
            {
                Style = (Style)Application.Current.Resources["FontGameType"],
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Start,
                Padding = new Thickness(0, 0, 5, 0),
            }, 2, 1);

            // our arrow has a different color dpending on status, 
            // 1) present = lilla
            // 2) finished = grey

            root.Children.Add(frmArrow = new Frame
            {
                Padding = new Thickness(0),
                Margin = UI.Current.IsSmallDevice ? new Thickness(0, 0, -15, 0) : UI.Current.IsLargeDevice ? new Thickness(0, 0, -20, 0) : new Thickness(0, 0, -20, 0),
                CornerRadius = UI.Current.IsSmallDevice ? 7 : UI.Current.IsLargeDevice ? 15 : 12,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Content = lblArrow = new Label
                {
                    Padding = UI.Current.IsSmallDevice ? new Thickness(10, 3, 20, 4) : UI.Current.IsLargeDevice ? new Thickness(15, 5, 25, 8) : new Thickness(10, 3, 25, 5),
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.EndAndExpand,
                    Style = (Style)Application.Current.Resources["FontGameSince"],
                }
            }, 1, 3, 1, 4);

            root.Children.Add(lblMoves = new Label()
            {
                Style = (Style)Application.Current.Resources["FontGameType"],
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.End,
                Padding = new Thickness(0, 0, 5, 0),
            }, 2, 3);

            // top border
            root.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Xamarin.Forms.Color.FromHex("#3a3c3d"),
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0),
            }, 0, 4, 0, 5);

            // super btm border
            root.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Xamarin.Forms.Color.FromHex("#1e1e1f"),
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0),
            }, 0, 4, 0, 5);

            View = root;

            // Right click context
            ctxMenu = new MenuItem();
            ctxMenu.IsDestructive = true;
            ctxMenu.Clicked += CtxMenu_Clicked;
            ContextActions.Add(ctxMenu);

            Height = UtilIxlevel.Current.AvatarPPI + (padding * 2);
        }

        private void CtxMenu_Clicked(object sender, EventArgs e)
        {
            OnRightClicked?.Invoke(CurrentGame);
        }

        protected async override void OnBindingContextChanged()
        {
            try
            {
                if (imgAvatar != null)
                    imgAvatar.Source = null;

                var g = BindingContext as IxlevelShared.bssGame;
                if (g != null)
                {
                    this.CurrentGame = g;
                    // set the opponent photo under the avatars
                    imgAvatar.Source = Xamarin.Forms.ImageSource.FromUri(new System.Uri(UtilIxlevel.Current.GetPhotoUrl(g.OpponentPhoto, "Profile")));
                    this.imgMedal.IsVisible = g.UserId1 == Session.Current.User.UserId ? g.IsUser2Plus : g.IsUser1Plus; // show premium icon
                    // name
                    lblOpponent.Text = g.OpponentName;
                    // last played
                    lblPlayed.Text = UtilIxlevel.Current.GetGamePlayedNew(g);
                    // this is the games status
                    lblStatus.Text = UtilIxlevel.Current.GetGameStatusNew(g);
                    // the game type description
                    lblType.Text = ("GameType" + Session.Current.Session.GameTypes.Find(gt => gt.GameTypeId == g.GameTypeId).Name).Translate();
                    // when the game was last played
                    lblArrow.Text = GameSince(g);
                    // moves left
                    lblMoves.Text = UtilIxlevel.Current.GetGameMovesLeft(g);

                    // the arrow
                    // color depending
                    // if current user has move, but the game is still active the ARROW is purple
                    // else if gray
                    frmArrow.BackgroundColor = GetArrowColor(g);

                    // context menu text
                    ctxMenu.Text = g.isGameFinished ? "GameHide".Translate() : "GameGiveUp".Translate();

                    if (g.ChatUnread > 0)
                    {
                        frmBadge.IsVisible = true;
                        lblBadge.Text = g.ChatUnread.ToString();
                    }
                    else
                    {
                        frmBadge.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Current.Exception(ex);
            }
            finally
            {
                base.OnBindingContextChanged();
            }
        }

        void Command_CanExecuteChanged(object sender, EventArgs e)
        {

        }

        private ColumnDefinitionCollection GetCols(string cols)
        {
            return (ColumnDefinitionCollection)(new Xamarin.Forms.ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(cols));
        }

        private RowDefinitionCollection GetRows(string rows)
        {
            return (RowDefinitionCollection)(new Xamarin.Forms.RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(rows));
        }

        private Xamarin.Forms.Color GetArrowColor(IxlevelShared.bssGame g)
        {
            if (g.CurrentUserId.Equals(g.OpponentId) || g.isGameFinished)
                return Xamarin.Forms.Color.Gray;
            else
                return Xamarin.Forms.Color.FromHex("#6d548b");
        }

        private string GameSince(IxlevelShared.bssGame g)
        {
            if (g.isGameFinished)
            {
                if (g.FlagWinnerUserId.Equals(0))
                    return "GameTied".Translate();
                else
                if (g.OpponentId.Equals(g.FlagWinnerUserId))
                    return "GameLost".Translate();
                else
                    return "GameWon".Translate();
            }
            else
            {
                // if we havent played last message yet
                if (g.LastPlayedMessage.Equals(""))
                {
                    // if last played was < 1 hour ago
                    if ((DateTime.Now - g.LastPlayed).TotalHours < 1)
                        return "New".Translate();
                    else
                        return UtilIxlevel.Current.GetTimeBadge(g.LastPlayed, Settings.Current.AppLanguageId);
                }
                else
                    return UtilIxlevel.Current.GetTimeBadge(g.LastPlayed, Settings.Current.AppLanguageId);
            }
        }
    }
}
