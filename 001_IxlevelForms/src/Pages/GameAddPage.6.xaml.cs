using Xamarin.Forms;
using JalbeZo.Bases;
using Xamarin.Forms.Xaml;
using JalbeZo.Classes;
using Ixlevel.Shared.Forms.OfflineData;
using Ixlevel.Forms.Classes.WebService;
using Ixlevel.Forms.Classes.OfflineData;
using JalbeZo.Interfaces;

namespace Ixlevel.Forms.Pages
{
    public partial class GameAddPage : BaseContentPage
    {
        #region ONLOAD
        private DataTemplate LoadDataTemplate()
        {
            // The factory runs once per item, so every item gets its own buttons and frame; the
            // item's BindingContext is a difficulty entry exposing IsSelected, DifficultyId,
            // DifficultyName and DifficultyNameAcc.
            return new DataTemplate(() =>
            {
                var stck = new StackLayout() { Margin = 0, Padding = 0 };
                // Item views are not in the page's binding scope, so width and command are bound
                // through the flDifficulty frame's BindingContext to reach page-level values.
                stck.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.CellWidth3", source: this.FindByName<Frame>("flDifficulty")));

                // Two buttons per item instead of restyling one: exactly one is visible, chosen by
                // IsSelected, so colours and the check icon need no converters.
                var btnSelected = new Button
                {
                    Padding = 0,
                    BackgroundColor = (Color)App.CurrentInstance.Resources["ColorButtonBackgroundSelected"],
                    ContentLayout = new Button.ButtonContentTypeConverter().ConvertFromInvariantString("Right,10") as Button.ButtonContentLayout,
                    HeightRequest = (double)App.CurrentInstance.Resources["GameNewButtonHeight"],
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = (Color)App.CurrentInstance.Resources["ColorButtonTextSelected"],
                    ImageSource = new FontImageSource
                    {
                        FontFamily = "FontAwesome",
                        Glyph = "\uF00C",
                        Size = 15,
                        Color = Color.White
                    },
                };
                // IsSelected false hides this button and the inverse binding below shows the
                // unselected one in its place.
                btnSelected.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
                // Only the selected button sets an accessible name.
                btnSelected.SetBinding(AutomationProperties.NameProperty, new Binding("DifficultyNameAcc"));
                // Both buttons send DifficultyId to the same page command, so tapping the already
                // selected item also fires it.
                btnSelected.SetBinding(Button.CommandProperty, new Binding("BindingContext.CmdSelectDifficulty", source: this.FindByName<Frame>("flDifficulty")));
                btnSelected.SetBinding(Button.CommandParameterProperty, new Binding("DifficultyId"));
                btnSelected.SetBinding(Button.TextProperty, new Binding("DifficultyName"));

                var btnUnselected = new Button
                {
                    Padding = 0,
                    BackgroundColor = (Color)App.CurrentInstance.Resources["ColorButtonBackground"],
                    HeightRequest = (double)App.CurrentInstance.Resources["GameNewButtonHeight"],
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = (Color)App.CurrentInstance.Resources["ColorButtonText"],
                };
                // InverseBoolConverter must exist in the app resources; the cast throws at item
                // creation if it is missing.
                btnUnselected.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected", converter: (IValueConverter)App.CurrentInstance.Resources["InverseBoolConverter"]));
                btnUnselected.SetBinding(Button.CommandProperty, new Binding("BindingContext.CmdSelectDifficulty", source: this.FindByName<Frame>("flDifficulty")));
                btnUnselected.SetBinding(Button.CommandParameterProperty, new Binding("DifficultyId"));
                btnUnselected.SetBinding(Button.TextProperty, new Binding("DifficultyName"));

                var frDifficulty = new Frame
                {
                    Margin = new Thickness(0, 0, 5, 5),
                    Padding = 0,
                    Background = (Brush)new BrushTypeConverter().ConvertFromInvariantString("#444444"),
                    CornerRadius = 5,
                    Content = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Children = { btnSelected, btnUnselected }
                    }
                };

                stck.Children.Add(frDifficulty);
                return stck;
            });
        }
        #endregion
    }
}
