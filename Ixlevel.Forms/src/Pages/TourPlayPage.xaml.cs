/*
 * Builds a tournament play screen entirely in code: a header card with the tournament's name,
 * period, description and details, a top list of players, and a wrapping grid of question tiles.
 * The constructor builds the controls first and then binds a TourPlayPageVM, created with the page
 * and the tournament id, as the page's binding context. Question tiles bind to items of
 * TournementQuestions, but they read their width and tap command from the page's or flQuestions'
 * binding context. That is why qBody and flQuestions are stored in fields before the templates are
 * set. ScrollToSelf finds the session user in the view model's top list and scrolls to that row,
 * and Close_Clicked only raises OnCloseClicked for the host.
 */
using System;
using System.Linq;
using JalbeZo.Bases;
using Ixlevel.Forms.Helpers;
using IxlevelShared;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalbeZo.Converters;
using Ixlevel.Forms.Converters;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourPlayPage : BaseContentPage
    {
        /// <summary>
        /// Assigned in InitializeComponent and used by ScrollToSelf; its rows come from the view
        /// model's Toplist property.
        /// </summary>
        private ListView Toplist;
        /// <summary>
        /// Stored so that each tile's tap recognizer can use this layout as its binding source.
        /// </summary>
        private FlexLayout flQuestions;
        /// <summary>
        /// Set to this page in InitializeComponent and used as the binding source for the shared
        /// tile width.
        /// </summary>
        private TourPlayPage qBody;

        /// <summary>
        /// Raised with no arguments by Close_Clicked.
        /// </summary>
        public event Action OnCloseClicked;
        public TourPlayPage(int tournementId)
        {
            // The controls exist before the view model is assigned, so they inherit it as their
            // binding context when it is set.
            InitializeComponent();
            BindingContext = new TourPlayPageVM(this, tournementId);
        }

        public void Close_Clicked(object sender, EventArgs args)
        {
            // The null check lets the page close quietly when no host has subscribed.
            OnCloseClicked?.Invoke();
        }

        public void ScrollToSelf()
        {
            // The cast throws if the binding context is not a TourPlayPageVM, and SingleOrDefault
            // throws if the user id appears on more than one row.
            var vm = (TourPlayPageVM)BindingContext;
            // A user who is not on the toplist (an expired tournament's result) has no row to
            // scroll to.
            var self = vm.Toplist.SingleOrDefault(p => p.UserId == Session.Current.User.UserId);
            // Scrolls with animation and centres the user's row in the visible area.
            if (self != null)
                Toplist.ScrollTo(self, ScrollToPosition.Center, true);
        }

        /// <summary>
        /// Builds the whole page tree in code; the question
        /// and top-list layouts must exist before their templates are set.
        /// </summary>
        private void InitializeComponent()
        {
            var tournementConverter = new TournementConverter();
            Resources = new ResourceDictionary
            {
                { "UrlConverter", new UrlConverter() },
                { "PhotoConverter", new PhotoConverter() },
                { "GameGroupConverter", new GameGroupConverter() },
                { "IsEmptyOrZeroConverter", new IsEmptyOrZeroConverter() },
                { "InverseBoolConverter", new InverseBoolConverter() },
                { "TranslationConverter", new TranslationConverter() },
                { "TournementConverter", tournementConverter }
            };

            qBody = this;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
            BackgroundImageSource = "Linen";

            var titleView = new JalbeZo.Controls.Title();
            titleView.SetValue(JalbeZo.Controls.Title.TitleTextProperty, "Turnering");
            NavigationPage.SetTitleView(this, titleView);

            // Tournament header
            var nameLabel = new Label
            {
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(5, 0, 0, 0)
            };
            nameLabel.SetDynamicResource(VisualElement.StyleProperty, "FontTournementName");
            nameLabel.SetBinding(Label.TextProperty, "Tournement.Name");

            var periodLabel = new Label
            {
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            periodLabel.SetDynamicResource(VisualElement.StyleProperty, "FontTournementPeriod");
            periodLabel.SetBinding(Label.TextProperty, new Binding("Tournement", converter: tournementConverter, converterParameter: "Period"));

            var nameRow = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0)
            };
            nameRow.Children.Add(nameLabel);
            nameRow.Children.Add(periodLabel);

            var descriptionLabel = new Label
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(5, 0, 0, 0)
            };
            descriptionLabel.SetDynamicResource(VisualElement.StyleProperty, "FontTournementPeriod");
            descriptionLabel.SetBinding(Label.TextProperty, "Tournement.Description");

            var headerLayout = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0)
            };
            Grid.SetColumn(headerLayout, 0);
            Grid.SetRow(headerLayout, 0);
            headerLayout.Children.Add(nameRow);
            headerLayout.Children.Add(descriptionLabel);

            // Tournament details
            var playersIcon = new Label
            {
                Style = GetAppResource<Style>("ButtonIconSmall"),
                Text = GetAppResource<string>("IconPlayers"),
                VerticalTextAlignment = TextAlignment.Center
            };

            var playersLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(0, 0, 10, 0)
            };
            playersLabel.SetBinding(Label.TextProperty, new Binding("Tournement", converter: tournementConverter, converterParameter: "PlayersCount"));
            playersLabel.SetDynamicResource(VisualElement.StyleProperty, "FontTournementIconText");

            var tokensIcon = new Label
            {
                Style = GetAppResource<Style>("ButtonIconSmall"),
                Text = GetAppResource<string>("IconTokens"),
                VerticalTextAlignment = TextAlignment.Center
            };

            var entryTokensLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(0, 0, 10, 0)
            };
            entryTokensLabel.SetBinding(Label.TextProperty, "Tournement.EntryTokens");
            entryTokensLabel.SetDynamicResource(VisualElement.StyleProperty, "FontTournementIconText");

            var priceIcon = new Label
            {
                Style = GetAppResource<Style>("ButtonIconSmall"),
                Text = GetAppResource<string>("IconPrice"),
                VerticalTextAlignment = TextAlignment.Center
            };

            var priceTokensLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(0, 0, 10, 0)
            };
            priceTokensLabel.SetBinding(Label.TextProperty, "Tournement.PriceTokens");
            priceTokensLabel.SetDynamicResource(VisualElement.StyleProperty, "FontTournementIconText");

            var infoIcon = new Label
            {
                Style = GetAppResource<Style>("ButtonIconSmall"),
                Text = GetAppResource<string>("IconInfo"),
                VerticalTextAlignment = TextAlignment.Center
            };

            var gameDetailsLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(0, 0, 10, 0)
            };
            gameDetailsLabel.SetBinding(Label.TextProperty, new Binding("Tournement", converter: tournementConverter, converterParameter: "GameDetails"));
            gameDetailsLabel.SetDynamicResource(VisualElement.StyleProperty, "FontTournementIconText");

            var detailsRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 3
            };
            detailsRow.Children.Add(playersIcon);
            detailsRow.Children.Add(playersLabel);
            detailsRow.Children.Add(tokensIcon);
            detailsRow.Children.Add(entryTokensLabel);
            detailsRow.Children.Add(priceIcon);
            detailsRow.Children.Add(priceTokensLabel);
            detailsRow.Children.Add(infoIcon);
            detailsRow.Children.Add(gameDetailsLabel);

            var detailsLayout = new StackLayout
            {
                BackgroundColor = Color.FromRgb(59, 59, 60),
                Padding = new Thickness(10, 5, 10, 5)
            };
            Grid.SetColumnSpan(detailsLayout, 1);
            Grid.SetRow(detailsLayout, 1);
            detailsLayout.Children.Add(detailsRow);

            var headerGrid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(25) }
                }
            };
            headerGrid.Children.Add(headerLayout);
            headerGrid.Children.Add(detailsLayout);

            var headerFrame = new Frame
            {
                CornerRadius = 10,
                Margin = new Thickness(10),
                Padding = new Thickness(5),
                Background = new SolidColorBrush(Color.FromHex("#4a4a4a")),
                Content = headerGrid
            };

            // Top list
            var toplistCaption = new Label
            {
                Text = "Toplist",
                HorizontalTextAlignment = TextAlignment.Center
            };

            var totalTokensLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center
            };
            totalTokensLabel.SetBinding(Label.TextProperty, "TotalTokens");

            var columnsBackground = new Frame
            {
                BackgroundColor = Color.FromRgb(109, 84, 139),
                Margin = new Thickness(-5, -2, -5, -2),
                CornerRadius = 5
            };
            Grid.SetColumnSpan(columnsBackground, 4);

            var positionHeader = new Label
            {
                Text = "#",
                VerticalTextAlignment = TextAlignment.Start
            };
            Grid.SetColumn(positionHeader, 0);
            positionHeader.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall");

            var nameHeader = new Label
            {
                Text = "Navn",
                VerticalTextAlignment = TextAlignment.Start
            };
            Grid.SetColumn(nameHeader, 1);
            nameHeader.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall");

            var scoreHeader = new Label
            {
                Text = "Score",
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.End
            };
            Grid.SetColumn(scoreHeader, 2);
            scoreHeader.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall");

            var tokensHeader = new Label
            {
                Text = "Tokens",
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.End
            };
            Grid.SetColumn(tokensHeader, 3);
            tokensHeader.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall");

            var columnsGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(25) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(50) },
                    new ColumnDefinition { Width = new GridLength(50) }
                },
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            columnsGrid.Children.Add(columnsBackground);
            columnsGrid.Children.Add(positionHeader);
            columnsGrid.Children.Add(nameHeader);
            columnsGrid.Children.Add(scoreHeader);
            columnsGrid.Children.Add(tokensHeader);

            var columnsLayout = new StackLayout
            {
                Padding = new Thickness(20, 10, 20, 5),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical
            };
            columnsLayout.Children.Add(columnsGrid);

            var toplistLayout = new StackLayout
            {
                HeightRequest = 100
            };

            Toplist = new ListView
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.Transparent,
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Toplist.SetBinding(ListView.ItemsSourceProperty, "Toplist");

            var positionLabel = new Label();
            positionLabel.SetBinding(Label.TextProperty, "Tournement.TournementPosition");

            // Questions
            flQuestions = new FlexLayout
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(10),
                Wrap = FlexWrap.Wrap
            };
            flQuestions.SetBinding(BindableLayout.ItemsSourceProperty, "TournementQuestions");

            var body = new StackLayout
            {
                Padding = new Thickness(0)
            };
            Grid.SetRow(body, 0);
            Grid.SetColumn(body, 0);

            var rootGrid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } }
            };

            var scroll = new ScrollView();

            Toplist.ItemTemplate = new DataTemplate(typeof(TourPlayToplistCell));

            BindableLayout.SetItemTemplate(flQuestions, new DataTemplate(CreateQuestionView));

            toplistLayout.Children.Add(Toplist);

            body.Children.Add(headerFrame);
            body.Children.Add(toplistCaption);
            body.Children.Add(totalTokensLabel);
            body.Children.Add(columnsLayout);
            body.Children.Add(toplistLayout);
            body.Children.Add(positionLabel);
            body.Children.Add(flQuestions);

            rootGrid.Children.Add(body);
            scroll.Content = rootGrid;
            Content = scroll;
        }

        /// <summary>
        /// Reads only the application dictionary, because this page's own Resources hold just
        /// converters while styles and icons live app-wide.
        /// </summary>
        private static T GetAppResource<T>(string key)
        {
            // Throws KeyNotFoundException if the app dictionary lacks the key, and
            // InvalidCastException if the stored value isn't T (or an OnPlatform of T).
            var value = Application.Current.Resources[key];
            // A per-platform entry is converted to this platform's value. For example, an
            // IconPlayers defined with OnPlatform yields the string for the running platform.
            return value is OnPlatform<T> onPlatform ? (T)onPlatform : (T)value;
        }

        /// <summary>
        /// Builds one question tile as four stacked frames, each shown only while its own state
        /// flag is true. If several flags are true, their frames stack and the tile grows. If none
        /// is true, only the grey outer frame remains.
        /// </summary>
        View CreateQuestionView()
        {
            // Each call to the label factories creates new instances because a view can have only
            // one parent, so the four frames cannot share labels.
            Frame pastFrame = CreateQuestionFrame("IsPast", "#616161", "#2E2E2E",
                CreateCategoryLabel(), CreatePointLabel(), CreateScoreLabel());

            Frame pastCorrectFrame = CreateQuestionFrame("IsPastCorrect", "#61A161", "#2E2E2E",
                CreateCategoryLabel(), CreatePointLabel(), CreateScoreLabel());

            // Unlike the past tiles, the current tile shows category and points but no score.
            Frame currentFrame = CreateQuestionFrame("IsCurrent", "#6D548B", "#352151",
                CreateCategoryLabel(), CreatePointLabel());
            // Only the current question is tappable. Past and future tiles ignore taps.
            currentFrame.GestureRecognizers.Add(CreateQuestionTap());

            Frame futureFrame = CreateQuestionFrame("IsFuture", "#6D548B", "#352151",
                CreatePointLabel());
            // Future tiles reuse the current colours, so this fade is what tells them apart from
            // the current tile.
            futureFrame.Opacity = 0.35;

            // The outer grey frame holds all four state frames, so their visibility flags decide
            // what the tile shows.
            StackLayout qHeader = new StackLayout
            {
                Margin = 0,
                Padding = 0,
                Children = {
                    new Frame
                    {
                        // Right and bottom margins leave a 5-unit gap between neighbouring tiles.
                        Margin = new Thickness(0, 0, 5, 5),
                        Padding = 0,
                        Background = new SolidColorBrush(Color.FromHex("#444444")),
                        CornerRadius = 5,
                        Content = new StackLayout
                        {
                            Orientation = StackOrientation.Vertical,
                            Children =
                            {
                                pastFrame,
                                pastCorrectFrame,
                                currentFrame,
                                futureFrame
                            }
                        }
                    }
                }
            };
            // Width comes from qBody's binding context, not the question item, so every tile
            // shares one cell width.
            qHeader.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.CellWidth3", source: qBody));

            return qHeader;
        }

        Frame CreateQuestionFrame(string visibilityPath, string topColor, string bottomColor, params View[] labels)
        {
            // Centring keeps the labels in the middle of the 75-high frame.
            StackLayout content = new StackLayout
            {
                Padding = 0,
                Margin = 0,
                VerticalOptions = LayoutOptions.Center
            };
            // Labels are stacked in the order passed. Past tiles show category, points and score,
            // while future tiles show points only.
            foreach (View label in labels)
                content.Children.Add(label);

            // Each visible state frame adds 75 to the tile's height, so a tile with two flags set
            // is about 150 high. The gradient runs from top to bottom, and because its first stop
            // sits at offset 0.1, the top tenth stays solid topColor.
            Frame frame = new Frame
            {
                Margin = 0,
                Padding = 0,
                HeightRequest = 75,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 5,
                Background = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops =
                    {
                        new GradientStop { Color = Color.FromHex(topColor), Offset = 0.1f },
                        new GradientStop { Color = Color.FromHex(bottomColor), Offset = 1.0f },
                    }
                },
                Content = content
            };
            // The path is resolved on the question item, for example "IsPast" or "IsFuture".
            frame.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath));

            return frame;
        }

        TapGestureRecognizer CreateQuestionTap()
        {
            // One tap is enough to fire the command.
            TapGestureRecognizer tap = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            // The command lives on flQuestions' binding context, because the tile's own context is
            // the question item.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CmdClickQuestion", source: flQuestions));
            // The tapped question's QuestionId is passed as the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("QuestionId"));

            return tap;
        }

        static Label CreateCategoryLabel()
        {
            Label label = new Label
            {
                TextColor = Color.White,
                Padding = 0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            // A dynamic resource, so the label follows any later change to FontSizeSmall.
            label.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall");
            // Kept out of the accessibility tree, so screen readers skip this text.
            AutomationProperties.SetIsInAccessibleTree(label, false);
            label.SetBinding(Label.TextProperty, new Binding("CategoryName"));

            return label;
        }

        static Label CreatePointLabel()
        {
            // The indexer throws if GameButtonPoints is missing, and the cast throws if that
            // resource is not a Style.
            Label label = new Label
            {
                Style = (Style)Application.Current.Resources["GameButtonPoints"],
                Padding = 0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            AutomationProperties.SetIsInAccessibleTree(label, false);
            // Shows the question's Point value on past, current and future tiles alike.
            label.SetBinding(Label.TextProperty, new Binding("Point"));

            return label;
        }

        static Label CreateScoreLabel()
        {
            // A fixed grey that sets the score apart from the white category text on past tiles.
            Label label = new Label
            {
                TextColor = Color.FromHex("#AAAAAA"),
                Padding = 0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            label.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall");
            AutomationProperties.SetIsInAccessibleTree(label, false);
            // ScoreUI appears only through CreateScoreLabel, which the two past states use.
            label.SetBinding(Label.TextProperty, new Binding("ScoreUI"));

            return label;
        }
    }
}
