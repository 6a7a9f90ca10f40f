using JalbeZo.Bases;
using JalbeZo.Behaviours;
using JalbeZo.Converters;
using Ixlevel.Forms.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourPage : BaseContentPage
    {
        /// <summary>
        /// Assigned once by InitializeComponent; the tap behaviour binds its command parameter to
        /// this list's BindingContext.
        /// </summary>
        private ListView lvTournements;

        /// <summary>
        /// Builds the page in code: resources first, since converters are used by the title
        /// bindings.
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

            var groupHeaderTemplate = new DataTemplate();
            var groupHeaderLoader = new GroupHeaderTemplateLoader
            {
                parentValues = new object[] { groupHeaderTemplate, lvTournements, this },
                root = this
            };
            ((IDataTemplate)groupHeaderTemplate).LoadTemplate = groupHeaderLoader.LoadDataTemplate;
            lvTournements.GroupHeaderTemplate = groupHeaderTemplate;

            var tournementTemplate = new DataTemplate();
            var tournementLoader = new TournementTemplateLoader
            {
                parentValues = new object[] { tournementTemplate, lvTournements, this },
                root = this
            };
            ((IDataTemplate)tournementTemplate).LoadTemplate = tournementLoader.LoadDataTemplate;
            lvTournements.ItemTemplate = tournementTemplate;

            Content = lvTournements;
        }
    }
}
