/*
 * Builds a friend's profile page entirely in code and binds it to a FriendShowVM made for the
 * given friend. The constructor first runs InitializeComponent, which fills the page resources
 * with converters and builds the view tree with binding paths only. It then sets the title options
 * and finally the BindingContext, which is when those paths resolve. Achievement items come from
 * CreateAchievementTemplate, which reads ProfileConverter back from the page resources through
 * FindStaticResource. The close button only raises OnCloseClicked, and the host page decides what
 * closing means.
 */
using JalbeZo.Bases;
using IxlevelShared;
using Ixlevel.Forms.Controls;
using Ixlevel.Forms.Converters;
using JalbeZo.Converters;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FriendShowPage : BaseContentPage
    {
        /// <summary>
        /// Throws if friend is null, so every page always has a friend for its view model;
        /// hasBackButton picks a back button over the right-hand close text.
        /// </summary>
        public FriendShowPage( bssFriend friend , bool hasBackButton)
        {
            InitializeComponent();

            // The check comes after InitializeComponent, so the view tree is already built when
            // this throws.
            if (friend == null)
            {
                throw new Exception("Du skal sætte Friend property for at denne side fungerer!");
            }

            // This overrides the HasBackButton = true that InitializeComponent set on the title.
            xTitle.HasBackButton = hasBackButton;

            if (hasBackButton)
            {
                // Blanking the right button text hides the close button when navigating back
                // instead.
                xTitle.ButtonRightText = "";
            }

            // The view model gets the page itself as well as the friend, and this is set last so
            // every binding built above resolves against it.
            BindingContext = new FriendShowVM(this, friend);
        }

        /// <summary>
        /// Without the flag, the page always shows a back button and no close text.
        /// </summary>
        public FriendShowPage(bssFriend friend) : this(friend, true)
        {
        }

        public event Action OnCloseClicked;

        /// <summary>
        /// Only raises OnCloseClicked; the host decides how to close, and nothing happens if no
        /// handler is attached.
        /// </summary>
        public void Close_Clicked(object sender, EventArgs args)
        {
            OnCloseClicked?.Invoke();
        }

        private JalbeZo.Controls.Title xTitle;
        /// <summary>
        /// This is kept as a field because each achievement item binds its tap command through this
        /// list's BindingContext.
        /// </summary>
        private StackLayout listAchievements;

        /// <summary>
        /// Builds the page in code; any binding path string here must match a view model property name.
        /// </summary>
        private void InitializeComponent()
        {
            var photoConverter = new PhotoConverter();
            var isEmptyOrZeroConverter = new IsEmptyOrZeroConverter();
            var displayDateTimeAsLocalConverter = new DisplayDateTimeAsLocalConverter();

            Resources = new ResourceDictionary
            {
                { "UrlConverter", new UrlConverter() },
                { "PhotoConverter", photoConverter },
                { "GameConverter", new GameConverter() },
                { "GameGroupConverter", new GameGroupConverter() },
                { "IsEmptyOrZeroConverter", isEmptyOrZeroConverter },
                { "InverseBoolConverter", new InverseBoolConverter() },
                { "ProfileConverter", new ProfileConverter() },
                { "DisplayDateTimeAsLocalConverter", displayDateTimeAsLocalConverter }
            };

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
            BackgroundImageSource = "Linen";

            xTitle = new JalbeZo.Controls.Title
            {
                ButtonRightText = (string)Application.Current.Resources["StringIconClose"],
                DebugControl = false,
                HasBackButton = true
            };
            xTitle.SetBinding(JalbeZo.Controls.Title.TitleTextProperty, "Friend.Name");
            NavigationPage.SetTitleView(this, xTitle);

            // Header: avatar, location and description
            var avatarGrid = new Grid { Padding = new Thickness(0, 10, 0, 10) };
            avatarGrid.Children.Add(CreateAvatar("ProfileFull"));
            avatarGrid.Children.Add(CreateAvatar("ProfileLarge"));

            var header = new StackLayout();
            header.Children.Add(avatarGrid);
            header.Children.Add(CreateInfoRow("Friend.Location", LayoutOptions.Center));
            header.Children.Add(CreateInfoRow("Friend.Description", LayoutOptions.Fill));

            // Blocked notice
            var blockedContent = new StackLayout
            {
                Padding = new Thickness(0, 0, 10, 0),
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Vertical
            };
            blockedContent.Children.Add(CreateRow(null, CreateCaption("BlockedByOpponent", LayoutOptions.StartAndExpand)));

            var blockedSection = new StackLayout { BackgroundColor = Color.Transparent };
            blockedSection.SetBinding(VisualElement.IsVisibleProperty, "BlockedVisible");
            blockedSection.Children.Add(CreatePanel(null, blockedContent));

            // Achievements
            listAchievements = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            listAchievements.SetBinding(BindableLayout.ItemsSourceProperty, "Stats.Achievements");
            BindableLayout.SetItemTemplate(listAchievements, CreateAchievementTemplate());

            var achievementsCaption = CreateCaption("Achievements", LayoutOptions.End);
            achievementsCaption.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);

            var achievementsRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            achievementsRow.Children.Add(listAchievements);
            achievementsRow.Children.Add(achievementsCaption);

            var achievements = new StackLayout
            {
                Padding = new Thickness(10, 0, 10, 2),
                BackgroundColor = (Color)Application.Current.Resources["NavigationBarColor"]
            };
            achievements.SetBinding(VisualElement.IsVisibleProperty, new Binding("Stats.Achievements.Count", converter: isEmptyOrZeroConverter, converterParameter: "Not"));
            Grid.SetRow(achievements, 1);
            Grid.SetColumnSpan(achievements, 2);
            achievements.Children.Add(achievementsRow);

            // General statistics
            var statsContent = new StackLayout
            {
                Padding = new Thickness(0, 0, 10, 0),
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Vertical
            };
            statsContent.Children.Add(CreateRow(null,
                CreateCaption("PageProfileLastLogin", LayoutOptions.StartAndExpand),
                CreateLabel(LayoutOptions.End, new Binding("Stats.LastLogin", converter: displayDateTimeAsLocalConverter))));
            statsContent.Children.Add(CreateSeparator(null));
            statsContent.Children.Add(CreateRow(null,
                CreateCaption("PageProfileWonGames", LayoutOptions.StartAndExpand),
                CreateLabel(LayoutOptions.End, new Binding("StatsWonLost"))));
            statsContent.Children.Add(CreateSeparator(null));
            statsContent.Children.Add(CreateRow(null,
                CreateCaption("PageProfileLogins", LayoutOptions.StartAndExpand),
                CreateLabel(LayoutOptions.End, new Binding("Stats.Logins"))));

            // Games against each other
            var duoContent = new StackLayout
            {
                Padding = new Thickness(0, 0, 10, 0),
                Orientation = StackOrientation.Vertical
            };
            duoContent.Children.Add(CreateRow("DuoGamesAgainstVisible",
                CreateLabel(LayoutOptions.StartAndExpand, new Binding("DuoGamesAgainst")),
                CreateLabel(LayoutOptions.End, new Binding("DuoGamesAgainstValue"))));
            duoContent.Children.Add(CreateSeparator("DuoGamesWonByMeVisible"));
            duoContent.Children.Add(CreateRow("DuoGamesWonByMeVisible",
                CreateLabel(LayoutOptions.StartAndExpand, new Binding("DuoGamesWonByMe")),
                CreateLabel(LayoutOptions.End, new Binding("DuoGamesWonByMeValue"))));
            duoContent.Children.Add(CreateSeparator("DuoGamesTiedVisible"));
            duoContent.Children.Add(CreateRow("DuoGamesTiedVisible",
                CreateLabel(LayoutOptions.StartAndExpand, new Binding("DuoGamesTied")),
                CreateLabel(LayoutOptions.End, new Binding("DuoGamesTiedValue"))));
            duoContent.Children.Add(CreateSeparator("DuoGamesWonByThemVisible"));
            duoContent.Children.Add(CreateRow("DuoGamesWonByThemVisible",
                CreateLabel(LayoutOptions.StartAndExpand, new Binding("DuoGamesWonByThem")),
                CreateLabel(LayoutOptions.End, new Binding("DuoGamesWonByThemValue"))));

            // Score and leaderboard
            var scoreContent = new StackLayout
            {
                Padding = new Thickness(0, 0, 10, 0),
                Orientation = StackOrientation.Vertical
            };
            scoreContent.Children.Add(CreateRow("IxlevelScoreVisible",
                CreateLabel(LayoutOptions.StartAndExpand, new Binding("IxlevelScore")),
                CreateLabel(LayoutOptions.End, new Binding("IxlevelScoreValue"))));
            scoreContent.Children.Add(CreateSeparator("LeaderboardRankVisible"));
            scoreContent.Children.Add(CreateRow("LeaderboardRankVisible",
                CreateLabel(LayoutOptions.StartAndExpand, new Binding("LeaderboardRank")),
                CreateLabel(LayoutOptions.End, new Binding("LeaderboardRankValue"))));

            var stats = new StackLayout { BackgroundColor = Color.Transparent };
            stats.SetBinding(VisualElement.IsVisibleProperty, "StatsVisible");
            stats.Children.Add(achievements);
            stats.Children.Add(CreateSpacer(null));
            stats.Children.Add(CreatePanel("StatsVisible", statsContent));
            stats.Children.Add(CreateSpacer("DuoGamesVisible"));
            stats.Children.Add(CreatePanel("DuoGamesVisible", duoContent));
            stats.Children.Add(CreateSpacer("StatsVisible"));
            stats.Children.Add(CreatePanel("StatsVisible", scoreContent));
            stats.Children.Add(CreateButtonFrame("IsVisibleNewGame", "CmdNewGame", "StartNewQuiz", null));
            stats.Children.Add(CreateButtonFrame("IsVisibleFriendAdd", "CmdFriendAdd", "FriendsAdd", null));
            stats.Children.Add(CreateButtonFrame("IsVisibleFriendRemove", "CmdFriendRemove", "FriendRemove", null));

            var main = new StackLayout();
            main.Children.Add(header);
            main.Children.Add(blockedSection);
            main.Children.Add(stats);
            main.Children.Add(CreateButtonFrame("IsVisibleBlockAdd", "CmdBlockAdd", "BlockedAdd", Color.OrangeRed));
            main.Children.Add(CreateButtonFrame("IsVisibleBlockRemove", "CmdBlockRemove", "BlockedRemove", Color.OrangeRed));
            main.Children.Add(new BoxView { HeightRequest = 25 });

            var grid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } }
            };
            grid.Children.Add(main);

            Content = new ScrollView { Content = grid };

            View CreateAvatar(string photoSize)
            {
                var avatar = new qAvatar
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(avatar, 0);
                Grid.SetColumn(avatar, 0);
                avatar.SetValue(qAvatar.AvatarSizeProperty, AvatarSizeEnum.AvatarLarge);
                avatar.SetBinding(qAvatar.AvatarTextAccessabilityProperty, "Friend.Name");
                avatar.SetDynamicResource(qAvatar.CornerRadiusProperty, "AvatarLargeRounding");
                avatar.SetBinding(qAvatar.SourceProperty, new Binding("Friend.Photo", converter: photoConverter, converterParameter: photoSize));

                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tap.SetBinding(TapGestureRecognizer.CommandProperty, "CmdClickProfile");
                avatar.GestureRecognizers.Add(tap);
                return avatar;
            }

            StackLayout CreateInfoRow(string path, LayoutOptions frameOptions)
            {
                var row = new StackLayout { Padding = new Thickness(20, 0, 20, 10) };
                row.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: isEmptyOrZeroConverter, converterParameter: "Not"));

                var label = new Label { TextColor = Color.White };
                label.SetBinding(Label.TextProperty, path);

                row.Children.Add(new Frame
                {
                    BackgroundColor = Color.FromHex("#444444"),
                    CornerRadius = 5,
                    HorizontalOptions = frameOptions,
                    Content = label
                });
                return row;
            }

            Frame CreatePanel(string visiblePath, View content)
            {
                var frame = new Frame
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(10),
                    BackgroundColor = Color.FromHex("#444444"),
                    CornerRadius = 0,
                    HasShadow = false,
                    Content = content
                };
                if (visiblePath != null)
                    frame.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
                return frame;
            }

            StackLayout CreateRow(string visiblePath, params View[] children)
            {
                var row = new StackLayout
                {
                    Padding = new Thickness(10, 0, 10, 0),
                    Orientation = StackOrientation.Horizontal
                };
                if (visiblePath != null)
                    row.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
                foreach (var child in children)
                    row.Children.Add(child);
                return row;
            }

            qLabel CreateCaption(string localizationId, LayoutOptions options)
            {
                var caption = new qLabel { HorizontalOptions = options };
                caption.SetValue(qLabel.LocalizationIdProperty, localizationId);
                caption.SetValue(Label.TextColorProperty, Color.White);
                return caption;
            }

            Label CreateLabel(LayoutOptions options, BindingBase textBinding)
            {
                var label = new Label { HorizontalOptions = options };
                label.SetBinding(Label.TextProperty, textBinding);
                label.TextColor = Color.White;
                return label;
            }

            BoxView CreateSeparator(string visiblePath)
            {
                var separator = new BoxView
                {
                    Margin = new Thickness(10, 5, 0, 5),
                    HeightRequest = 0.5,
                    Color = Color.FromHex("#222222")
                };
                if (visiblePath != null)
                    separator.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
                return separator;
            }

            BoxView CreateSpacer(string visiblePath)
            {
                var spacer = new BoxView
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 20
                };
                if (visiblePath != null)
                    spacer.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
                return spacer;
            }

            Frame CreateButtonFrame(string visiblePath, string commandPath, string localizationId, Color? buttonColor)
            {
                var button = new qButton();
                if (buttonColor.HasValue)
                    button.BackgroundColor = buttonColor.Value;
                button.SetBinding(Button.CommandProperty, commandPath);
                button.SetValue(qButton.LocalizationIdProperty, localizationId);

                var frame = new Frame
                {
                    Padding = new Thickness(20, 20, 20, 0),
                    BackgroundColor = Color.Transparent,
                    Content = button
                };
                frame.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
                return frame;
            }
        }

        /// <summary>
        /// Page resources win over application resources; returns null when neither has the key, so
        /// the casts below yield a null converter.
        /// </summary>
        object FindStaticResource (string key) {
            object value;
            if (Resources != null && Resources.TryGetValue (key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue (key, out value))
                return value;
            return null;
        }

        DataTemplate CreateAchievementTemplate () {
            return new DataTemplate (() => {
                var stack = new StackLayout ();
                // The whole item is one accessible element named by the converter, so the image
                // and label below are hidden to avoid being read twice.
                AutomationProperties.SetIsInAccessibleTree (stack, true);
                // ProfileConverter is found on the page resources set in InitializeComponent; the
                // "AchievementAcc" parameter selects the spoken name rather than the picture.
                stack.SetBinding (AutomationProperties.NameProperty,
                    new Binding (".", converter: (IValueConverter)FindStaticResource ("ProfileConverter"), converterParameter: "AchievementAcc"));

                var tap = new TapGestureRecognizer ();
                // The command is looked up on the list's binding context, not the item's, since
                // each item's own context is the achievement; the tapped item itself goes out as
                // the parameter.
                tap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.CmdAchievementClicked", source: listAchievements));
                tap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
                tap.NumberOfTapsRequired = 1;
                stack.GestureRecognizers.Add (tap);

                // The image uses the same converter on the item itself, and the "Achievement"
                // parameter selects the picture source.
                var image = new Image ();
                AutomationProperties.SetIsInAccessibleTree (image, false);
                image.SetBinding (Image.SourceProperty,
                    new Binding (".", converter: (IValueConverter)FindStaticResource ("ProfileConverter"), converterParameter: "Achievement"));
                stack.Children.Add (image);

                var label = new Label ();
                AutomationProperties.SetIsInAccessibleTree (label, false);
                label.BackgroundColor = Color.Transparent;
                // Dynamic, so the size follows later changes to the resource.
                label.SetDynamicResource (Label.FontSizeProperty, "FontSizeSmall");
                label.HorizontalTextAlignment = TextAlignment.Center;
                label.SetBinding (Label.TextProperty, "Title");
                label.TextColor = Color.White;
                stack.Children.Add (label);

                return stack;
            });
        }
    }
}
