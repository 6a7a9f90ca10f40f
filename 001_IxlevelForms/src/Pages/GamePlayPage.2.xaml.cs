using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using JalbeZo;
using JalbeZo.Bases;
using JalbeZo.Enums;
using JalbeZo.Helpers;
using JalbeZo.Services;
using JalbeZo.Storage;
using IxlevelShared.AI;
using IxlevelShared.Bases;
using IxlevelShared.Data.Repository;
using IxlevelShared.Models.Game;
using IxlevelShared.Models.Questions;
using IxlevelShared.Services;
using static Ixlevel.Forms.Helpers.PageHelper;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GamePlayPage : BaseContentPage
    {
        public GamePlayPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds one category card: a framed header (plate picture with the category name over it)
        /// and the category's questions beneath. Each card's BindingContext is its category item,
        /// so page-level sizes are bound through cvCategories or this page instead.
        /// </summary>
        private object LoadCategoryTemplate()
        {
            var frame = new Frame
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0)
            };
            // The source is cvCategories, so "BindingContext.X" reads the collection view's
            // context rather than the category item the card is bound to.
            frame.SetBinding(Layout.PaddingProperty, new Binding("BindingContext.CategoryCellPadding", source: cvCategories));
            frame.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.CellWidthTwo", source: cvCategories));

            var outerLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };

            var headerGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(5, 0, 0, 0)
            };
            // Bound to the page, not cvCategories, so the header height follows the page's own
            // BindingContext.
            headerGrid.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.GameCategoryHeight", source: this));

            var plateImage = new Image
            {
                BackgroundColor = Color.Transparent,
                Aspect = Aspect.Fill,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Source = "Plate",
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // The plate is decoration; hiding it keeps screen readers on the category name alone.
            AutomationProperties.SetIsInAccessibleTree(plateImage, false);
            plateImage.SetDynamicResource(VisualElement.HeightRequestProperty, "GameButtonHeight");
            plateImage.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.CellWidthTwo", source: cvCategories));
            headerGrid.Children.Add(plateImage);

            object fontFamily;
            // Page resources are tried first; if the key is absent there, the application
            // resources are used, and if neither has it the font family stays null.
            if (!Resources.TryGetValue("FontFamilyBold", out fontFamily))
            {
                Application.Current.Resources.TryGetValue("FontFamilyBold", out fontFamily);
            }

            var categoryLabel = new Label
            {
                TextColor = Color.LightGray,
                FontFamily = fontFamily as string,
                Padding = new Thickness(5),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            categoryLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize");
            // Setting the accessible name to the category name makes screen readers announce the
            // same text that is shown.
            categoryLabel.SetBinding(AutomationProperties.NameProperty, "CategoryName");
            categoryLabel.SetBinding(Label.TextProperty, "CategoryName");
            headerGrid.Children.Add(categoryLabel);

            outerLayout.Children.Add(headerGrid);

            var lvQuestions = new StackLayout
            {
                StyleId = "lvQuestions",
                Margin = new Thickness(0),
                Padding = new Thickness(5, 0, 0, 0)
            };
            lvQuestions.SetBinding(BindableLayout.ItemsSourceProperty, "Questions");
            BindableLayout.SetItemTemplate(lvQuestions, new DataTemplate(LoadQuestionTemplate));
            outerLayout.Children.Add(lvQuestions);

            // A name scope on the frame lets "lvQuestions" be found by name inside each card,
            // since code-built templates have no XAML scope of their own.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(frame, nameScope);
            nameScope.RegisterName("lvQuestions", lvQuestions);

            frame.Content = outerLayout;
            return frame;
        }
    }
}
