using JalbeZo.Bases;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class GamePlayPage2 : BaseContentPage
    {
		/// <summary>
		/// Returns object so it can feed a DataTemplate factory; each call builds a fresh, unshared
		/// cell tree.
		/// </summary>
		private object CreateCategoryTemplate()
		{
			var plateImage = new Image
			{
				BackgroundColor = Color.Transparent,
				Aspect = Aspect.Fill,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Source = "Plate",
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			// The plate is decorative; the label carries the accessible name.
			AutomationProperties.SetIsInAccessibleTree(plateImage, false);
			plateImage.SetDynamicResource(VisualElement.HeightRequestProperty, "GameButtonHeight");
			// Width is bound through cvCategories' BindingContext, not the cell's, because the
			// cell's context is a single category item.
			plateImage.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.CellWidthTwo", source: cvCategories));

			var categoryLabel = new Label
			{
				TextColor = Color.LightGray,
				FontFamily = (string)Application.Current.Resources["FontFamilyBold"],
				Padding = new Thickness(5),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};
			categoryLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize");
			categoryLabel.SetBinding(AutomationProperties.NameProperty, "CategoryName");
			categoryLabel.SetBinding(Label.TextProperty, "CategoryName");

			var categoryGrid = new Grid
			{
				BackgroundColor = Color.Transparent,
				ColumnSpacing = 0,
				RowSpacing = 0,
				Margin = new Thickness(0),
				Padding = new Thickness(5, 0, 0, 0)
			};
			// Height comes from qPage's BindingContext for the same reason: the category item
			// carries no layout sizes.
			categoryGrid.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.GameCategoryHeight", source: qPage));
			// Added before the label so the label draws over the plate.
			categoryGrid.Children.Add(plateImage);
			categoryGrid.Children.Add(categoryLabel);

			var lvQuestions = new StackLayout
			{
				StyleId = "lvQuestions",
				Margin = new Thickness(0),
				Padding = new Thickness(5, 0, 0, 0)
			};
			lvQuestions.SetBinding(BindableLayout.ItemsSourceProperty, "Questions");
			BindableLayout.SetItemTemplate(lvQuestions, new DataTemplate(CreateQuestionTemplate));

			var cellLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical
			};
			cellLayout.Children.Add(categoryGrid);
			cellLayout.Children.Add(lvQuestions);

			var categoryFrame = new Frame
			{
				BackgroundColor = Color.Transparent,
				Margin = new Thickness(0),
				Content = cellLayout
			};
			// The frame gets its own name scope so each generated cell can resolve "lvQuestions"
			// to its own list; without it, lookups by that name would not reach the list inside
			// this cell.
			var nameScope = new NameScope();
			NameScope.SetNameScope(categoryFrame, nameScope);
			((INameScope)nameScope).RegisterName("lvQuestions", lvQuestions);
			categoryFrame.SetBinding(Layout.PaddingProperty, new Binding("BindingContext.CategoryCellPadding", source: cvCategories));
			categoryFrame.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.CellWidthTwo", source: cvCategories));

			return categoryFrame;
		}
	}
}
