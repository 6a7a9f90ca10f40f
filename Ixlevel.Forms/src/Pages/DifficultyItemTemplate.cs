/*
 * Builds one cell of the difficulty list on GameAddPage, in code, each time the list asks for a
 * template. The cell holds two buttons in one framed stack. One button's visibility is bound to
 * the item's IsSelected, and the other's goes through the InverseBoolConverter resource. Both
 * buttons send the item's DifficultyId to CmdSelectDifficulty, which they reach through
 * root.flDifficulty. root must therefore be set before the first call, or building the bindings
 * throws.
 */
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
    /// <summary>
    /// Holds no state of its own beyond root, so one instance can serve every cell.
    /// </summary>
    public class DifficultyItemTemplate
    {
        public GameAddPage root;

        #region ONLOAD
        public object LoadDataTemplate()
        {
            var stack = new StackLayout() { Margin = 0, Padding = 0 };
            // Item views are not in the page's binding scope, so width and command are bound
            // through flDifficulty's BindingContext to reach page-level values.
            stack.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.CellWidth3", source: root.flDifficulty));

            // Colors and the height come from application resources at each build. A missing key,
            // or a value of another type than the cast expects, makes the build throw. "Right,10"
            // puts the icon to the right of the text with a spacing of 10.
            var btnSelected = new Button
            {
                Padding = 0,
                BackgroundColor = (Color)Application.Current.Resources["ColorButtonBackgroundSelected"],
                ContentLayout = new Button.ButtonContentTypeConverter().ConvertFromInvariantString("Right,10") as Button.ButtonContentLayout,
                HeightRequest = (double)Application.Current.Resources["GameNewButtonHeight"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = (Color)Application.Current.Resources["ColorButtonTextSelected"],
                ImageSource = new FontImageSource
                {
                    FontFamily = "FontAwesome",
                    Glyph = "\uF00C",
                    Size = 15,
                    Color = Color.White
                },
            };
            // Only the selected button gets an accessibility name, taken from DifficultyNameAcc.
            btnSelected.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
            btnSelected.SetBinding(AutomationProperties.NameProperty, new Binding("DifficultyNameAcc"));
            // The command is read from the list's BindingContext, but the parameter comes from the
            // item itself. A tap therefore sends that row's DifficultyId to the page-level
            // command.
            btnSelected.SetBinding(Button.CommandProperty, new Binding("BindingContext.CmdSelectDifficulty", source: root.flDifficulty));
            btnSelected.SetBinding(Button.CommandParameterProperty, new Binding("DifficultyId"));
            btnSelected.SetBinding(Button.TextProperty, new Binding("DifficultyName"));

            // Same height and text as the selected button, but without an icon and with the plain
            // resource colors.
            var btnUnselected = new Button
            {
                Padding = 0,
                BackgroundColor = (Color)Application.Current.Resources["ColorButtonBackground"],
                HeightRequest = (double)Application.Current.Resources["GameNewButtonHeight"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = (Color)Application.Current.Resources["ColorButtonText"],
            };
            btnUnselected.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected", converter: (IValueConverter)Application.Current.Resources["InverseBoolConverter"]));
            btnUnselected.SetBinding(Button.CommandProperty, new Binding("BindingContext.CmdSelectDifficulty", source: root.flDifficulty));
            btnUnselected.SetBinding(Button.CommandParameterProperty, new Binding("DifficultyId"));
            btnUnselected.SetBinding(Button.TextProperty, new Binding("DifficultyName"));

            // The right and bottom margin of 5 leaves the gap between neighbouring cells.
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

            // The outer stack is returned, so the CellWidth3 width binding sizes the whole cell.
            stack.Children.Add(frDifficulty);
            return stack;
        }
        #endregion
    }
}
