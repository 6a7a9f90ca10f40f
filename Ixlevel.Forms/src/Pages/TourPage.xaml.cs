/*
 * Builds a tournament list page entirely in code. The constructor builds the view tree, then makes
 * a TourPageVM, given the page itself, its binding context. Tournaments appear in a grouped,
 * pull-to-refresh ListView bound to TournementGroups, with one header per group and one card per
 * tournament from CreateTournementCell. Card labels bind to the tournament item, while the item
 * tap and the card buttons reach commands on the page's view model through the list view's own
 * BindingContext. Converters live in the page Resources, which GetStaticResource checks before the
 * application resources.
 */
using JalbeZo.Behaviours;
using JalbeZo.Converters;
using Ixlevel.Forms.Converters;
using Ixlevel.Forms.Controls;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalbeZo.Bases;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourPage : BaseContentPage
    {
        public TourPage()
        {
            InitializeComponent();
            // Every binding created in InitializeComponent has no context until this assignment,
            // and the list view and title view inherit it from the page.
            BindingContext = new TourPageVM(this);
        }

        /// <summary>
        /// Kept as a field so card buttons, whose own context is a tournament item, can name the
        /// list view as a binding source and reach the page's view model.
        /// </summary>
        private ListView lvTournements;

        /// <summary>
        /// Resources must be assigned before the templates run, because CreateTournementCell reads
        /// the converter from the page dictionary each time a cell is built.
        /// </summary>
        private void InitializeComponent()
        {
            var translationConverter = new TranslationConverter();

            Resources = new ResourceDictionary
            {
                { "UrlConverter", new UrlConverter() },
                { "PhotoConverter", new PhotoConverter() },
                { "GameConverter", new GameConverter() },
                { "TournementConverter", new TournementConverter() },
                { "IsEmptyOrZeroConverter", new IsEmptyOrZeroConverter() },
                { "InverseBoolConverter", new InverseBoolConverter() },
                { "ProfileConverter", new ProfileConverter() },
                { "TranslationConverter", translationConverter },
                { "DisplaySinceConverterIxlevel", new DisplaySinceConverterIxlevel() }
            };

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
            BackgroundImageSource = "Linen";

            var title = new JalbeZo.Controls.Title();
            title.ButtonRightText = (string)Application.Current.Resources["StringIconClose"];
            title.SetBinding(JalbeZo.Controls.Title.ButtonRightTextAccessabilityProperty,
                new Binding(".", converter: translationConverter, converterParameter: "CloseWindowsAcc"));
            title.SetBinding(JalbeZo.Controls.Title.TitleTextProperty,
                new Binding(".", converter: translationConverter, converterParameter: "PageTourTitle"));
            title.IsDebugButtonVisible = false;
            NavigationPage.SetTitleView(this, title);

            lvTournements = new ListView(ListViewCachingStrategy.RetainElement)
            {
                StyleId = "lvTournements",
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0),
                HasUnevenRows = true,
                IsGroupingEnabled = true,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsPullToRefreshEnabled = true,
                RefreshControlColor = Color.White
            };
            lvTournements.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("TournementGroups"));
            lvTournements.SetBinding(ListView.IsRefreshingProperty, new Binding("IsRefreshing"));
            lvTournements.SetBinding(ListView.RefreshCommandProperty, new Binding("CmdPullToRefresh"));

            var tournementTapped = new EventToCommand();
            tournementTapped.SetBinding(EventToCommand.CommandProperty, new Binding("CmdTournementClicked"));
            tournementTapped.SetBinding(EventToCommand.CommandParameterProperty,
                new Binding("BindingContext.ClickedTournement", source: lvTournements));
            tournementTapped.SetValue(EventToCommand.EventNameProperty, "ItemTapped");
            lvTournements.Behaviors.Add(tournementTapped);

            lvTournements.GroupHeaderTemplate = new DataTemplate(() =>
            {
                var viewCell = new ViewCell { Height = (double)Application.Current.Resources["GameGroupHeaderHeight"] };
                var frame = new Frame() { BackgroundColor = Color.FromHex("#252526"), Margin = new Thickness(0, -1, 0, -1), Padding = new Thickness(0), BorderColor = Color.Transparent };
                var stack = new StackLayout() { BackgroundColor = Color.Transparent, Orientation = StackOrientation.Horizontal };
                var label = new Label
                {
                    Padding = new Thickness(10, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                label.SetDynamicResource(VisualElement.StyleProperty, "FontGameGroupHeader");
                label.SetBinding(Label.TextProperty, "CollectionName");
                label.VerticalOptions = LayoutOptions.Center;
                stack.Children.Add(label);
              
                frame.Content = stack;
               
                viewCell.View = frame;
                return viewCell;
            });
            lvTournements.ItemTemplate = new DataTemplate(CreateTournementCell);

            Content = lvTournements;
        }

        /// <summary>
        /// Called by the item DataTemplate for each cell the list creates. The card is a two-by-two
        /// grid: tournament info in the wide star column and buttons in the 65-unit column of the
        /// top row, and a 25-unit footer spanning both columns below.
        /// </summary>
        private ViewCell CreateTournementCell()
        {
            // GetStaticResource finds this in the page Resources; a missing key would fall through
            // to the application resources and throw there.
            IValueConverter tournementConverter = (IValueConverter)GetStaticResource("TournementConverter");

            var idLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(5, 0, 0, 0),
                IsVisible = false
            };
            // The label stays invisible and only carries the tournament id inside the title row.
            idLabel.SetBinding(Label.TextProperty, "TournementId");

            var nameLabel = new Label
            {
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(5, 0, 0, 0)
            };
            nameLabel.SetDynamicResource(VisualElement.StyleProperty, "FontTournementName");
            nameLabel.SetBinding(Label.TextProperty, "Name");

            var periodLabel = new Label
            {
                BackgroundColor = Color.Transparent,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            periodLabel.SetDynamicResource(VisualElement.StyleProperty, "FontTournementPeriod");
            // The "." path hands the whole tournament item to the converter, and the parameter
            // picks which text it produces, here the period.
            periodLabel.SetBinding(Label.TextProperty, new Binding(".", converter: tournementConverter, converterParameter: "Period"));

            var titleLayout = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0)
            };
            titleLayout.Children.Add(idLabel);
            titleLayout.Children.Add(nameLabel);
            titleLayout.Children.Add(periodLabel);

            var descriptionLabel = new Label
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(5, 0, 0, 0)
            };
            descriptionLabel.SetDynamicResource(VisualElement.StyleProperty, "FontTournementPeriod");
            descriptionLabel.SetBinding(Label.TextProperty, "Description");

            var infoLayout = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0)
            };
            infoLayout.Children.Add(titleLayout);
            infoLayout.Children.Add(descriptionLabel);
            // Row 0, column 0 puts the info beside the buttons column.
            Grid.SetColumn(infoLayout, 0);
            Grid.SetRow(infoLayout, 0);

            var detailsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 3
            };
            // Icon and text labels alternate, so each icon sits just before its value; entry
            // tokens bind directly, the other three values come from the converter.
            detailsLayout.Children.Add(CreateIconLabel("IconPlayers"));
            detailsLayout.Children.Add(CreateIconTextLabel(new Binding(".", converter: tournementConverter, converterParameter: "PlayersCount")));
            detailsLayout.Children.Add(CreateIconLabel("IconTokens"));
            detailsLayout.Children.Add(CreateIconTextLabel(new Binding("EntryTokens")));
            detailsLayout.Children.Add(CreateIconLabel("IconPrice"));
            detailsLayout.Children.Add(CreateIconTextLabel(new Binding(".", converter: tournementConverter, converterParameter: "TotalTokens")));
            detailsLayout.Children.Add(CreateIconLabel("IconInfo"));
            detailsLayout.Children.Add(CreateIconTextLabel(new Binding(".", converter: tournementConverter, converterParameter: "TournementDetails")));

            var footerLayout = new StackLayout
            {
                BackgroundColor = Color.FromHex("#3B3B3C"),
                Padding = new Thickness(10, 5, 10, 5)
            };
            footerLayout.Children.Add(detailsLayout);
            // Spanning two columns lets the footer run under the buttons column as well.
            Grid.SetColumnSpan(footerLayout, 2);
            Grid.SetRow(footerLayout, 1);

            var buttonsLayout = new StackLayout();
            // Each button's visibility comes from the converter with its own parameter; Play and
            // Continue both send CmdPlayNow and differ only in text and visibility test.
            buttonsLayout.Children.Add(CreateTournementButton("TournementPlay", "CmdPlayNow", tournementConverter, "IsPlayNow"));
            buttonsLayout.Children.Add(CreateTournementButton("TournementContinue", "CmdPlayNow", tournementConverter, "IsContinue"));
            buttonsLayout.Children.Add(CreateTournementButton("TournementReserve", "CmdReserve", tournementConverter, "IsReserve"));
            buttonsLayout.Children.Add(CreateTournementButton("TournementCancel", "CmdCancel", tournementConverter, "IsCancel"));
            buttonsLayout.Children.Add(CreateTournementButton("TournementResult", "CmdResult", tournementConverter, "IsExpired"));
            Grid.SetColumn(buttonsLayout, 1);
            Grid.SetRow(buttonsLayout, 0);

            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 65 }
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = 25 }
                }
            };
            grid.Children.Add(infoLayout);
            grid.Children.Add(footerLayout);
            grid.Children.Add(buttonsLayout);

            var frame = new Frame
            {
                CornerRadius = 10,
                Margin = new Thickness(10),
                Padding = new Thickness(5),
                Background = new SolidColorBrush(Color.FromHex("#4a4a4a")),
                Content = grid
            };

            return new ViewCell { View = frame };
        }

        /// <summary>
        /// The icon text is looked up once when the label is built, so a later change to that
        /// resource does not reach existing labels.
        /// </summary>
        private Label CreateIconLabel(string iconKey)
        {
            return new Label
            {
                Style = (Style)GetStaticResource("ButtonIconSmall"),
                Text = (string)GetStaticResource(iconKey),
                VerticalTextAlignment = TextAlignment.Center
            };
        }

        /// <summary>
        /// Text follows the given binding against the cell's tournament item, and the style comes
        /// from a dynamic resource.
        /// </summary>
        private Label CreateIconTextLabel(Binding textBinding)
        {
            var label = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(5, 0, 10, 0)
            };
            label.SetBinding(Label.TextProperty, textBinding);
            label.SetDynamicResource(VisualElement.StyleProperty, "FontTournementIconText");
            return label;
        }

        /// <summary>
        /// Only the command binding uses lvTournements as its source; parameter and visibility bind
        /// to the cell's tournament item. For example "CmdReserve" becomes the path
        /// "BindingContext.CmdReserve", and the command receives the item's TournementId.
        /// </summary>
        private qButton CreateTournementButton(string localizationId, string commandName, IValueConverter converter, string visibilityParameter)
        {
            var button = new qButton();
            button.SetValue(qButton.LocalizationIdProperty, localizationId);
            button.SetDynamicResource(Button.FontSizeProperty, "FontSizeMicro");
            button.SetBinding(Button.CommandProperty, new Binding("BindingContext." + commandName, source: lvTournements));
            button.SetBinding(Button.CommandParameterProperty, "TournementId");
            button.HeightRequest = 25;
            button.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", converter: converter, converterParameter: visibilityParameter));
            return button;
        }

        /// <summary>
        /// The page dictionary is tried first, so a page-level key hides an application resource
        /// with the same name.
        /// </summary>
        private object GetStaticResource(string key)
        {
            // Resources is null only until InitializeComponent assigns it; the check lets lookups
            // made earlier go straight to the application resources.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            // The indexer throws KeyNotFoundException when the key is absent from the application
            // resources too. An icon set per platform (OnPlatform) gives this platform's text.
            value = Application.Current.Resources[key];
            return value is OnPlatform<string> onPlatform ? (string)onPlatform : value;
        }
    }
}
