using JalbeZo.Bases;
using JalbeZo.Helpers;
using Ixlevel.Forms.Styles;
using IxlevelShared;
using IxlevelShared.Bases;
using IxlevelShared.DTO;
using IxlevelShared.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GamePlayPage2 : BaseContentPage
    {
        private sealed partial class lp
        {
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    BackgroundColor = Color.Transparent
                };
                // Dynamic resource, so the column layout follows the app resource if it changes at
                // runtime; column 1 must exist for the badge placement below.
                grid.SetDynamicResource(Grid.ColumnDefinitionsProperty, "GridColumnDefinitionsGame");

                var messageLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center
                };
                messageLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall");
                // Spans two columns so the message can run underneath the badge area, which sits
                // at the end of the row.
                Grid.SetColumnSpan(messageLabel, 2);
                messageLabel.SetBinding(Label.TextProperty, "Message");
                grid.Children.Add(messageLabel);

                // Both badges share the same cell; their visibility bindings pick which one shows,
                // so if both flags are true they overlap, with the grey one on top since it is
                // added last.
                grid.Children.Add(CreateArrowFrame("IsGameArrowPurple", Color.FromRgb(109, 84, 139), Color.FromRgb(53, 33, 81)));
                grid.Children.Add(CreateArrowFrame("IsGameArrowGrey", Color.FromRgb(97, 97, 97), Color.FromRgb(51, 51, 51)));

                return grid;
            }

            private static Frame CreateArrowFrame(string visibilityPath, Color topColor, Color bottomColor)
            {
                var frame = new Frame
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    Padding = new Thickness(0)
                };
                frame.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
                Grid.SetColumn(frame, 1);
                Grid.SetColumnSpan(frame, 2);
                frame.SetDynamicResource(Frame.CornerRadiusProperty, "ArrowFrameCornerRadius");
                frame.SetDynamicResource(View.MarginProperty, "ArrowFrameMargin");

                var brush = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1)
                };
                brush.GradientStops.Add(new GradientStop(topColor, 0.1f));
                // The gradient runs top to bottom (start 0,0 to end 0,1); the top colour holds
                // solid over the first tenth before blending into the bottom colour at the base.
                brush.GradientStops.Add(new GradientStop(bottomColor, 1f));
                frame.Background = brush;

                var sinceLabel = new Label
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                // FontSizeSmall is set after the style, so it takes precedence over any font size
                // the style sets.
                sinceLabel.SetDynamicResource(VisualElement.StyleProperty, "FontGameSince");
                sinceLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall");
                sinceLabel.SetBinding(Label.TextProperty, "Since");
                sinceLabel.SetDynamicResource(Label.PaddingProperty, "ArrowLabelPadding");

                frame.Content = sinceLabel;
                return frame;
            }
        }
    }
}
