/*
 * Builds, in code, a page for setting up a new quiz game. It has four collapsible sections
 * (language, difficulty, game type, categories), each listing items from the view model, then two
 * create buttons and a list of recent opponents. The constructor builds the whole visual tree
 * first and only then sets a GameAddVM as binding context, so the path-based bindings created
 * during construction resolve against that model. Each section writes its open or closed state to
 * device preferences whenever it changes. Closing is reported to subscribers of OnCloseClicked.
 */
using JalbeZo.Bases;
using IxlevelShared;
using Xamarin.Forms;
using System.Runtime;
using Xamarin.Essentials;
using JalbeZo.Helpers;
using JalbeZo.Controls;
using Ixlevel.Forms.Controls;
using Ixlevel.Forms.Converters;
using System;
using Xamarin.Forms.Xaml;
using Expander = Xamarin.CommunityToolkit.UI.Views.Expander;

namespace Ixlevel.Forms.Pages
{
    public partial class GameAddPage : BaseContentPage
    {
        internal FlexLayout flLanguages;
        internal FlexLayout flDifficulty;
        internal FlexLayout flGameType;
        internal FlexLayout flCategory;
        internal FlexLayout flOpponents;
        internal qButton ButtonAddGame;
        internal qButton ButtonAddGameFriend;

        /// <summary>
        /// Chains to the main constructor with a null opponent.
        /// </summary>
        public GameAddPage() : this(null)
        {
        }

        public GameAddPage(bssUser opponent)
        {
            
            // Must run before the binding context is assigned, because the bindings it creates
            // only take their values once that context exists.
            InitializeComponent();

            BindingContext = new GameAddVM(this, opponent);
        }

        /// <summary>
        /// Exposes the random-opponent create button typed as a plain Button.
        /// </summary>
        public Button GetButtonAddGame()
        {
            return ButtonAddGame;
        }

        #region Close Clicked

        public event System.Action<string> OnCloseClicked;

        public void Close_Clicked(object sender, System.EventArgs args)
        {
            // Passes an empty string; with no subscriber, nothing happens.
            OnCloseClicked?.Invoke("");
        }

        #endregion

        private void Expander_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reacts only to IsExpanded; every other property change on the Expander is ignored.
            if (e.PropertyName.Equals("IsExpanded"))
            {
                Log.Current.WriteLine("IsExpanded" + ((Xamarin.CommunityToolkit.UI.Views.Expander)sender).CommandParameter + ": " + ((Xamarin.CommunityToolkit.UI.Views.Expander)sender).IsExpanded);
                // The key joins "IsExpanded" with the section's CommandParameter, so the language
                // section stores a bool under "IsExpandedLanguage".
                Preferences.Set("IsExpanded" + ((Xamarin.CommunityToolkit.UI.Views.Expander)sender).CommandParameter , ((Xamarin.CommunityToolkit.UI.Views.Expander)sender).IsExpanded);
            }
        }

        /// <summary>
        /// Resources are filled first because the title binding and CreateHasOpponentsBinding look
        /// converters up in Resources by key.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "UrlConverter", new JalbeZo.Converters.UrlConverter() },
                { "PhotoConverter", new PhotoConverter() },
                { "GameConverter", new GameConverter() },
                { "GameGroupConverter", new GameGroupConverter() },
                { "IsEmptyOrZeroConverter", new JalbeZo.Converters.IsEmptyOrZeroConverter() },
                { "IsSelectedConverter", new IsSelectedConverter() },
                { "InverseBoolConverter", new JalbeZo.Converters.InverseBoolConverter() },
                { "StringConverter", new StringConverter() },
                { "ProfileConverter", new ProfileConverter() },
                { "TranslationConverter", new TranslationConverter() }
            };
            BackgroundImageSource = "Linen";

            var title = new JalbeZo.Controls.Title { ButtonRightText = GetResourceText("StringIconClose") };
            title.SetBinding(JalbeZo.Controls.Title.TitleTextProperty,
                new Binding(".", converter: (IValueConverter)Resources["TranslationConverter"], converterParameter: "PageGameAddTitle"));
            title.IsDebugButtonVisible = true;
            NavigationPage.SetTitleView(this, title);

            var grid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } }
            };
            var stack = new StackLayout { Orientation = StackOrientation.Vertical };

            stack.Children.Add(CreateInfoFrame("PageGameAddHeader", "PleaseChoose", Color.FromHex("#444444")));

            flLanguages = new FlexLayout();
            stack.Children.Add(CreateExpander("Language", "GameChallengeLanguage", CreateValueLabel("CurrentLanguage"),
                flLanguages, "Languages", new DataTemplate(new LanguageItemTemplate { root = this }.LoadDataTemplate)));
            stack.Children.Add(new BoxView { HeightRequest = 5 });

            flDifficulty = new FlexLayout();
            stack.Children.Add(CreateExpander("Difficulty", "GameChallengeDifficulty", CreateValueLabel("CurrentDifficulty"),
                flDifficulty, "Difficulty", new DataTemplate(new DifficultyItemTemplate { root = this }.LoadDataTemplate)));
            stack.Children.Add(new BoxView { HeightRequest = 5 });

            flGameType = new FlexLayout();
            stack.Children.Add(CreateExpander("GameType", "GameChallengeGameboard", CreateValueLabel("CurrentGameType"),
                flGameType, "GameType", new DataTemplate(new GameTypeItemTemplate { root = this }.LoadDataTemplate)));
            stack.Children.Add(new BoxView { HeightRequest = 5 });

            var categoriesValue = CreateValueLabel("CurrentCategories");
            categoriesValue.HorizontalTextAlignment = TextAlignment.End;
            categoriesValue.LineBreakMode = LineBreakMode.MiddleTruncation;
            categoriesValue.MaxLines = 5;
            flCategory = new FlexLayout();
            stack.Children.Add(CreateExpander("Categories", "GameChallengeCategories", categoriesValue,
                flCategory, "Categories", new DataTemplate(new CategoryItemTemplate { root = this }.LoadDataTemplate)));

            ButtonAddGame = new qButton();
            stack.Children.Add(CreateButtonFrame(ButtonAddGame, "CmdCreateQuiz", "OpponentQuizCreateRandom"));

            ButtonAddGameFriend = new qButton();
            stack.Children.Add(CreateButtonFrame(ButtonAddGameFriend, "CmdCreateQuizFriend", "ChooseFromFriendList"));

            var opponentsInfo = CreateInfoFrame("PleaseChooseLastOpponentsMessage", "PleaseChooseLastOpponents", Color.Transparent);
            opponentsInfo.SetBinding(VisualElement.IsVisibleProperty, CreateHasOpponentsBinding());
            stack.Children.Add(opponentsInfo);

            flOpponents = new FlexLayout();
            flOpponents.SetBinding(VisualElement.IsVisibleProperty, CreateHasOpponentsBinding());
            flOpponents.SetBinding(Xamarin.Forms.Layout.PaddingProperty, "PagePadding");
            flOpponents.BackgroundColor = Color.FromHex("#444444");
            flOpponents.SetBinding(BindableLayout.ItemsSourceProperty, "LastProfileOpponents");
            flOpponents.Wrap = FlexWrap.Wrap;
            BindableLayout.SetItemTemplate(flOpponents, new DataTemplate(new OpponentItemTemplate { root = this }.LoadDataTemplate));
            stack.Children.Add(flOpponents);

            var scrollView = new ScrollView { Content = stack };
            grid.Children.Add(scrollView);
            Content = grid;
        }

        /// <summary>
        /// Used for both the opponents header and the opponents list, so the two show or hide
        /// together based on LastProfileOpponents.Count, passed through IsEmptyOrZeroConverter with
        /// parameter "Not".
        /// </summary>
        private Binding CreateHasOpponentsBinding()
        {
            return new Binding("LastProfileOpponents.Count",
                converter: (IValueConverter)Resources["IsEmptyOrZeroConverter"], converterParameter: "Not");
        }

        private static string GetResourceText(string key)
        {
            // Reads from the application-wide dictionary. A missing key throws from the indexer,
            // and a non-string value fails the cast.
            return (string)Application.Current.Resources[key];
        }

        private static Frame CreateInfoFrame(string messageId, string titleId, Color backgroundColor)
        {
            var message = new qLabel { Padding = new Thickness(0, 0, 0, 10), TextColor = Color.LightGray };
            // The text comes through the localization id rather than a fixed Text value, and the
            // same holds for the caption below.
            message.SetValue(qLabel.LocalizationIdProperty, messageId);

            var caption = new qLabel { FontAttributes = FontAttributes.Bold, TextColor = Color.White };
            caption.SetValue(qLabel.LocalizationIdProperty, titleId);

            var layout = new StackLayout { Padding = new Thickness(10, 0, 10, 0), Orientation = StackOrientation.Vertical };
            layout.Children.Add(message);
            // A half-unit-high divider between the message and the bold caption.
            layout.Children.Add(new BoxView { Margin = new Thickness(10, 5, 0, 5), HeightRequest = 0.5, Color = Color.FromHex("#222222") });
            layout.Children.Add(caption);

            return new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(10),
                BackgroundColor = backgroundColor,
                CornerRadius = 0,
                HasShadow = false,
                Content = layout
            };
        }

        private static Label CreateValueLabel(string path)
        {
            var label = new Label
            {
                Padding = new Thickness(0, 10, 10, 0),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.End,
                TextColor = Color.White
            };
            // The path is resolved against the page's binding context; for the language section,
            // "CurrentLanguage" shows the current choice in the header.
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// Builds a trigger that fires when the Expander's IsExpanded, as a string, equals value
        /// ("True" or "False"), and then sets property to setterValue. An Expander target reads
        /// its own IsExpanded; any other target reads that of the nearest enclosing Expander.
        /// </summary>
        private static DataTrigger CreateExpandedTrigger(Type targetType, string value, BindableProperty property, object setterValue)
        {
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding("IsExpanded", source: targetType == typeof(Expander) ? RelativeBindingSource.Self : new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Expander))),
                Value = value
            };
            trigger.Setters.Add(new Setter { Property = property, Value = setterValue });
            return trigger;
        }

        private Expander CreateExpander(string commandParameter, string localizationId, Label valueLabel, FlexLayout content, string itemsSourcePath, DataTemplate itemTemplate)
        {
            var expander = new Expander { CommandParameter = commandParameter };
            expander.PropertyChanged += Expander_PropertyChanged;
            // Command holds the model's CmdExpand only while the section is open; when the trigger
            // no longer matches, the setter is undone.
            expander.Triggers.Add(CreateExpandedTrigger(typeof(Expander), "True", Expander.CommandProperty, new Binding("CmdExpand")));

            var iconLabel = new Label
            {
                FontFamily = "FontAwesome",
                Text = GetResourceText("IconExpand"),
                VerticalOptions = LayoutOptions.Start
            };
            iconLabel.SetBinding(Label.PaddingProperty, "PagePadding");
            // Two triggers keep the icon in step in both directions: the collapse glyph while open
            // and the expand glyph while closed.
            iconLabel.Triggers.Add(CreateExpandedTrigger(typeof(Label), "True", Label.TextProperty, GetResourceText("IconCollapse")));
            iconLabel.Triggers.Add(CreateExpandedTrigger(typeof(Label), "False", Label.TextProperty, GetResourceText("IconExpand")));

            var captionLabel = new qLabel
            {
                Padding = new Thickness(0, 10, 5, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.LightGray
            };
            // The caption text comes from the localization id, for example "GameChallengeLanguage"
            // for the language section.
            captionLabel.SetValue(qLabel.LocalizationIdProperty, localizationId);

            var headerLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            headerLayout.Children.Add(iconLabel);
            headerLayout.Children.Add(captionLabel);
            headerLayout.Children.Add(valueLabel);
            // A fixed ten-unit spacer keeps the value label off the header's right edge.
            headerLayout.Children.Add(new BoxView { WidthRequest = 10 });

            expander.Header = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.FromHex("#252526"),
                Content = headerLayout
            };

            content.SetBinding(Xamarin.Forms.Layout.PaddingProperty, "PagePadding");
            content.BackgroundColor = Color.Transparent;
            // The items come from the view model path given by the caller, for example
            // "Languages". Each item is drawn with the passed template, whose root is this page.
            content.SetBinding(BindableLayout.ItemsSourceProperty, itemsSourcePath);
            content.Wrap = FlexWrap.Wrap;
            BindableLayout.SetItemTemplate(content, itemTemplate);
            expander.Content = content;

            return expander;
        }

        private static Frame CreateButtonFrame(qButton button, string commandPath, string localizationId)
        {
            var layout = new StackLayout();
            layout.SetBinding(Xamarin.Forms.Layout.PaddingProperty, "PagePadding");

            // commandPath names a view model command, such as "CmdCreateQuiz". Both create buttons
            // share IsCreateEnabled, so they are enabled or disabled together.
            button.SetBinding(Button.CommandProperty, commandPath);
            button.SetBinding(VisualElement.IsEnabledProperty, "IsCreateEnabled");
            button.SetValue(qButton.LocalizationIdProperty, localizationId);
            layout.Children.Add(button);

            return new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent,
                Content = layout
            };
        }
    }
}
