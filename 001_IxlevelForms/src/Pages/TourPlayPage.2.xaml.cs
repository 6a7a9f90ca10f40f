using JalbeZo.Bases;
using JalbeZo.Controls;
using JalbeZo.Converters;
using NavigationSam;
using NavigationSam.Extensions;
using Ixlevel.Forms.Converters;
using Ixlevel.Forms.Models;
using Ixlevel.Forms.Popup;
using Ixlevel.Forms.Templates;
using IxlevelShared.DTO.Game;
using Shared.DTO.Enums;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    public partial class TourPlayPage : BaseContentPage
    {
        /// <summary>
        /// Builds the whole page tree in code; template loaders get parent chains, so the question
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
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(false);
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

            var toplistTemplate = new DataTemplate();
            var toplistLoader = new nl
            {
                parentValues = new object[] { toplistTemplate, Toplist, toplistLayout, body, rootGrid, scroll, this },
                root = this
            };
            ((Xamarin.Forms.Internals.IDataTemplate)toplistTemplate).LoadTemplate = toplistLoader.LoadDataTemplate;
            Toplist.ItemTemplate = toplistTemplate;

            var questionTemplate = new DataTemplate();
            var questionLoader = new nm
            {
                parentValues = new object[] { questionTemplate, flQuestions, body, rootGrid, scroll, this },
                root = this
            };
            ((Xamarin.Forms.Internals.IDataTemplate)questionTemplate).LoadTemplate = questionLoader.LoadDataTemplate;
            BindableLayout.SetItemTemplate(flQuestions, questionTemplate);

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

        private static T GetAppResource<T>(string key)
        {
            // Throws KeyNotFoundException if the app dictionary lacks the key, and
            // InvalidCastException if the stored value isn't T.
            return (T)Application.Current.Resources[key];
        }
    }

}
