using System;
using FFImageLoading.Forms;
using Ixlevel.Forms.Classes.Cache;
using Ixlevel.Forms.Controls;
using Ixlevel.Forms.Extensions;
using Ixlevel.Forms.Helpers;
using IxlevelShared;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Ixlevel.Forms.Pages
{
    /// <summary>
    /// One list row for a bssGame. The layout is built once in the constructor, and
    /// OnBindingContextChanged refills it whenever the list reuses the cell for another game.
    /// </summary>
    public class GameViewCell : ViewCell
    {

        #region ELEMENTS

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

        #endregion

        #region MENU

        public MenuItem ctxMenu { get; set; }
        public bssGame CurrentGame { get; set; }

        #endregion

        #region CONSTRUCTOR

        public GameViewCell()
        {
            double windowWidth = Settings.Current.DeviceWidth;
            double windowHeight = Settings.Current.DeviceHeight;

            double colPadding = 10;
            // The row height is the avatar size plus padding above and below, so the avatar fits
            // exactly. For example, with AvatarPPI 56 the height is 56 + 20 = 76.
            Height = UtilIxlevel.Current.AvatarPPI + (2 * colPadding);

            // The three content rows take 3, 2 and 2 of these units, which adds up to AvatarPPI.
            // For example, with AvatarPPI 56 they are 24, 16 and 16.
            double genericSpace = UtilIxlevel.Current.AvatarPPI / 7;
            
            root = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition { Width =  UtilIxlevel.Current.AvatarPPI + (2 * colPadding) },
                    new ColumnDefinition { Width =  windowWidth - (UtilIxlevel.Current.AvatarPPI + (2 * colPadding) + 80) },
                    new ColumnDefinition { Width =  80 }
                },
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition { Height = colPadding },
                    new RowDefinition { Height = 3 * genericSpace },
                    new RowDefinition { Height = 2 * genericSpace },
                    new RowDefinition { Height = 2 * genericSpace },
                    new RowDefinition { Height = colPadding },
                },
                BackgroundColor = Xamarin.Forms.Color.FromHex("#2c2d2e"),
                Padding = new Thickness(0, 0, 0, 0),
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            Frame frmOpponent = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = (float)UtilIxlevel.Current.AvatarRounding,
                IsClippedToBounds = true,
                WidthRequest = UtilIxlevel.Current.AvatarPPI,
                HeightRequest = UtilIxlevel.Current.AvatarPPI,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BorderColor = Xamarin.Forms.Color.White
            };

            imgAvatar = new CachedImage()
            {
                Margin = new Thickness(0, 0, 0, 0),
                WidthRequest = UtilIxlevel.Current.AvatarPPI,
                HeightRequest = UtilIxlevel.Current.AvatarPPI,
                CacheKeyFactory = new CacheFactoryUser(),
                LoadingPlaceholder = ImageSource.FromUri(new Uri(@"http://www.trivia-host.example/graphics/nopic.png"))
            }; 

            frmOpponent.Content = imgAvatar;
            // The avatar spans the three content rows (1 to 3) of column 0 and leaves out the
            // padding rows.
            this.root.Children.Add(frmOpponent, 0, 1, 1, 4);

            this.imgMedal = new Image();
            this.imgMedal.BackgroundColor = Xamarin.Forms.Color.Transparent;
            this.imgMedal.Margin = new Thickness(0, 0, 0, 0);
            this.imgMedal.WidthRequest = (Helpers.UI.Current.IsSmallDevice ? 20 : (Helpers.UI.Current.IsLargeDevice ? 25 : 20));
            this.imgMedal.Margin = (Helpers.UI.Current.IsSmallDevice ? new Thickness(15, 0, 0, 0) : (Helpers.UI.Current.IsLargeDevice ? new Thickness(20, 0, 0, 0) : new Thickness(15, 0, 0, 0)));
            this.imgMedal.HorizontalOptions = LayoutOptions.Start;
            this.imgMedal.VerticalOptions = LayoutOptions.Start;
            this.imgMedal.Source = "plus";
            // The medal shares the avatar's cell and is anchored top-left, so it sits on the
            // avatar's corner.
            root.Children.Add(this.imgMedal, 0, 1, 1, 4);

            this.frmBadge = new Frame();
            this.frmBadge.BackgroundColor = Color.Transparent;
            this.frmBadge.VerticalOptions = LayoutOptions.Start;
            this.frmBadge.HorizontalOptions = LayoutOptions.End;
            this.frmBadge.CornerRadius = 10;
            this.frmBadge.Padding = new Thickness(0, 0, 0, 0);
            this.frmBadge.Margin = new Thickness(0);

            this.gridBadge = new Grid();

            Path badgePath = new Path();
            badgePath.Fill = Xamarin.Forms.Brush.Red;
            badgePath.Stroke = Xamarin.Forms.Brush.White;
            badgePath.StrokeThickness = 1;

            GeometryGroup ellipse = new GeometryGroup();

            double r1 = (Helpers.UI.Current.IsSmallDevice ? 11 : (Helpers.UI.Current.IsLargeDevice ? 16 : 12));
            // r1 places the centre and r2 is the radius. On the large size r2 is bigger than r1,
            // so the circle reaches a little past the path's origin.
            double r2 = (Helpers.UI.Current.IsSmallDevice ? 10 : (Helpers.UI.Current.IsLargeDevice ? 17 : 11));

            ellipse.Children.Add(new EllipseGeometry()
            {
                Center = new Point(r1, r1),
                RadiusX = r2,
                RadiusY = r2,
            });
            badgePath.Data = ellipse;

            this.gridBadge.Children.Add(badgePath);

            lblBadge = new Label
            {
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                TextColor = Xamarin.Forms.Color.White,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["FontUnread"],
            };
            this.gridBadge.Children.Add(lblBadge);

            this.frmBadge.Content = this.gridBadge;
            // The unread badge is anchored top-right in the avatar's cell, so it overlaps the
            // opposite corner from the medal.
            this.root.Children.Add(this.frmBadge, 0, 1, 1, 4);

            this.lblOpponent = new Label
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["FontGameCardOpponent"],
            };            
            this.root.Children.Add(this.lblOpponent, 1, 1);

            this.lblPlayed = new Label
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["FontGameCardPlayed"],
            };
            this.root.Children.Add(this.lblPlayed, 1, 3, 2, 3);

            this.lblStatus = new Label
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["FontGameCardStatus"],
            };
            this.root.Children.Add(this.lblStatus, 1, 3, 3, 4);

            this.lblType = new Label
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["FontGameType"],
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Start,
                Padding = new Thickness(0, 0, 5, 0),
            };
            this.root.Children.Add(this.lblType, 2, 1);

            this.frmArrow = new Frame()
            {
                Padding = new Thickness(0, 0, 0, 0),
                Margin = (Helpers.UI.Current.IsSmallDevice ? new Thickness(0, 0, -15, 0) : (Helpers.UI.Current.IsLargeDevice ? new Thickness(0, 0, -20, 0) : new Thickness(0, 0, -20, 0))),
                CornerRadius = (Helpers.UI.Current.IsSmallDevice ? 7 : (Helpers.UI.Current.IsLargeDevice ? 15 : 12)),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
            };
            this.lblArrow = new Label()
            {
                Padding = (Helpers.UI.Current.IsSmallDevice ? new Thickness(10,3,20,4) : (Helpers.UI.Current.IsLargeDevice ? new Thickness(15, 5, 25, 8) : new Thickness(10, 3, 25, 5))),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = (Style)Xamarin.Forms.Application.Current.Resources["FontGameSince"],
                
            };
            this.frmArrow.Content = this.lblArrow;
            // The arrow frame spans the middle and right columns and is pulled right by a negative
            // end margin, so it runs off the row's right edge.
            this.root.Children.Add(this.frmArrow, 1, 3, 1, 4);

            this.lblMoves = new Label()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["FontGameType"],
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.End,
                Padding = new Thickness(0, 0, 5, 0),
            };
            this.root.Children.Add(this.lblMoves, 2, 3);


            BoxView line = new BoxView()
            {
                HeightRequest = 1,
                BackgroundColor = Xamarin.Forms.Color.FromHex("#3a3c3d"),
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0),
            };
            // Both separators span every row and column. Their vertical options pin this one to
            // the top edge and the next one to the bottom edge.
            this.root.Children.Add(line, 0, 4, 0, 5);            
            
            BoxView line2 = new BoxView()
            {
                HeightRequest = 1,
                BackgroundColor = Xamarin.Forms.Color.FromHex("#1e1e1f"),
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0),
            };
            this.root.Children.Add(line2, 0, 4, 0, 5); 

            View = root;

            ctxMenu = new MenuItem()
            {
                IsDestructive = true,
            };
            ctxMenu.Clicked += CtxMenu_Clicked;
            // The destructive context action has no text yet. Its caption is set per game in
            // OnBindingContextChanged.
            ContextActions.Add(ctxMenu);
            
            this.Height = UtilIxlevel.Current.AvatarPPI + (2 * colPadding);
        }

        private void CtxMenu_Clicked(object sender, EventArgs e)
        {
            // The cell hands the bound game to its subscriber and does not act on it. Nothing
            // happens if no handler is attached.
            this.OnRightClicked?.Invoke(this.CurrentGame);
        }

        public event Action<bssGame> OnRightClicked;

        #endregion

        #region LIST CELL METHODS

        /// <summary>
        /// This is async void because the override has no Task to return. Every exception is
        /// logged and not rethrown, so a failure leaves the row partly filled.
        /// </summary>
        protected override async void OnBindingContextChanged()
        {
            try
            {
                // The old image is cleared first so a reused cell never shows the previous game's
                // avatar while the new one loads.
                this.imgAvatar.Source = null;
                if (this.BindingContext is bssGame g)
                {
                    this.CurrentGame = g;
                    this.imgAvatar.Source = ImageSource.FromUri(new Uri(UtilIxlevel.Current.GetPhotoUrl(g.OpponentPhoto, "Profile")));

                    // The medal shows the premium state of the other player. When the current user
                    // is user 1, that means user 2's flag.
                    if (g.UserId1 == Session.Current.User.UserId)
                    {
                        this.imgMedal.IsVisible = g.IsUser2Plus;
                    }
                    else
                    {
                        this.imgMedal.IsVisible = g.IsUser1Plus;
                    }

                    this.lblOpponent.Text = g.OpponentName;
                    this.lblPlayed.Text = UtilIxlevel.Current.GetGamePlayedNew(g);
                    this.lblStatus.Text = UtilIxlevel.Current.GetGameStatusNew(g);
                    // The name is looked up from the session's game types. If no type matches,
                    // Find returns null, the .Name access throws, and everything after this line
                    // is skipped.
                    this.lblType.Text = ("GameType" + Session.Current.Session.GameTypes.Find(gt => gt.GameTypeId == g.GameTypeId).Name).Translate();
                    this.lblArrow.Text = this.GameSince(g);
                    this.lblMoves.Text = UtilIxlevel.Current.GetGameMovesLeft(g);
                    this.frmArrow.BackgroundColor = GetArrowColor(g);

                    // A finished game can only be hidden, and a running game can only be given up.
                    ctxMenu.Text = g.isGameFinished ? "GameHide".Translate() : "GameGiveUp".Translate();

                    if (g.ChatUnread > 0)
                    {
                        this.frmBadge.IsVisible = true;
                        this.lblBadge.Text = g.ChatUnread.ToString();
                    }
                    else
                    {
                        // This is hidden explicitly because a recycled cell may still show the
                        // previous game's badge.
                        this.frmBadge.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                JalbeZo.Helpers.Log.Current.Exception(ex);
            }
            // The base handler runs for every context, also when filling the row threw.
            base.OnBindingContextChanged();
        }

        void Command_CanExecuteChanged(object sender, EventArgs e)
        {
        }

        #endregion

        #region METHODS        

        private ColumnDefinitionCollection GetCols(string cols)
        {
            return (ColumnDefinitionCollection)(new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(cols));
        }
        private RowDefinitionCollection GetRows(string rows)
        {
            return (RowDefinitionCollection)(new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(rows));
        }

        private Xamarin.Forms.Color GetArrowColor(bssGame g)
        {
            // The badge is grey when it is the opponent's turn or the game is over. It is purple
            // while the move belongs to the player.
            if (g.CurrentUserId.Equals(g.OpponentId) || g.isGameFinished)
            {
                return Xamarin.Forms.Color.Gray;
            } else
            {
                return Xamarin.Forms.Color.FromHex("#6d548b");
            }
        }

        private string GameSince(bssGame g)
        {
            if (g.isGameFinished)
            {
                // A winner id of 0 means a tie. Otherwise the result is a loss only if the winner
                // is the opponent.
                if (g.FlagWinnerUserId.Equals(0))
                {
                     return "GameTied".Translate();
                }
                else
                {
                    if (g.OpponentId.Equals(g.FlagWinnerUserId))
                    {
                        return "GameLost".Translate();
                    }
                    else
                    {
                        return "GameWon".Translate();
                    }
                }
            } else
            {
                // This compares with "" and not null, so a null message throws here and the
                // exception is swallowed by the caller.
                if (g.LastPlayedMessage.Equals(""))
                {
                    // With no move message and a last move less than an hour ago, the badge reads
                    // "New". In every other case it shows the elapsed time. DateTime.Now is local
                    // time, so LastPlayed is compared as local time too.
                    if ((DateTime.Now - g.LastPlayed).TotalHours < 1)
                    {
                        return "New".Translate();
                    } else
                    {
                        return UtilIxlevel.Current.GetTimeBadge(g.LastPlayed, (Settings.Current.AppLanguageId));
                    }
                } else
                {
                    return UtilIxlevel.Current.GetTimeBadge(g.LastPlayed, (Settings.Current.AppLanguageId));
                }
            }
        }
        #endregion

    }
}
