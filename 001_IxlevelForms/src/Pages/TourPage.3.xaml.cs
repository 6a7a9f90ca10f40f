using JalbeZo.Bases;
using IxlevelShared.Forms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourPage : BaseContentPage
    {
        public TourPage()
        {
            InitializeComponent();
            lvTournements.ItemTemplate = new DataTemplate(() =>
            {
                // The unboxing cast to double throws if the GameGroupHeaderHeight resource is
                // missing or was declared with another type, such as an int.
                var viewCell = new ViewCell { Height = (double)Application.Current.Resources["GameGroupHeaderHeight"] };
                // The negative top and bottom margins overlap neighbouring rows by one unit each,
                // so no gap shows between adjacent dark bands.
                var frame = new Frame() { BackgroundColor = Color.FromHex("#252526"), Margin = new Thickness(0, -1, 0, -1), Padding = new Thickness(0), BorderColor = Color.Transparent };
                var grid = new StackLayout() { BackgroundColor = Color.Transparent, Orientation = StackOrientation.Horizontal };
                var label = new Label
                {
                    Padding = new Thickness(10, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // A dynamic resource makes the label follow later changes to the
                // FontGameGroupHeader style.
                label.SetDynamicResource(VisualElement.StyleProperty, "FontGameGroupHeader");
                // Binds to each item's CollectionName.
                label.SetBinding(Label.TextProperty, "CollectionName");
                label.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(label);
              
                frame.Content = grid;
               
                viewCell.View = frame;
                return viewCell;
            });
        }
    }
}
