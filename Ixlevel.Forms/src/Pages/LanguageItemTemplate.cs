/*
 * Builds, in code, one cell of the language list on GameAddPage. Each cell is a framed pair of
 * buttons. The first is visible when the item's IsSelected is true and carries an icon. The second
 * is bound to IsSelected through the InverseBoolConverter resource. Both send the item's
 * LanguageId to CmdSelectLanguage, read from root.flLanguages' BindingContext, so root must be set
 * first.
 */
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
    /// <summary>
    /// Keeps only the page reference, so one instance can produce every cell.
    /// </summary>
    public class LanguageItemTemplate
    {
        public GameAddPage root;

        #region METHODS
        /// <summary>
        /// Load the flow list view's data template.
        /// </summary>
        public object LoadDataTemplate()
        {
            StackLayout stackLayout = new StackLayout()
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            // Item views do not see the page's binding context, so the cell width is read through
            // the list's BindingContext.
            stackLayout.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.CellWidth3", source: root.flLanguages));

            Frame frame = new Frame()
            {
                Margin = new Thickness(0, 0, 5, 5),
                Padding = new Thickness(0),
                Background = new BrushTypeConverter().ConvertFromInvariantString("#444444") as Brush,
                CornerRadius = 5
            };

            StackLayout innerLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical
            };

            // The resource lookups throw if a key is missing or holds another type than the cast.
            // "Right,10" places the icon to the right of the text, 10 apart.
            Button selectedButton = new Button()
            {
                Padding = 0,
                BackgroundColor = (Color)Application.Current.Resources["ColorButtonBackgroundSelected"],
                ContentLayout = (Button.ButtonContentLayout)new Button.ButtonContentTypeConverter().ConvertFromInvariantString("Right,10"),
                HeightRequest = (double)Application.Current.Resources["GameNewButtonHeight"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = (Color)Application.Current.Resources["ColorButtonTextSelected"],
                ImageSource = new FontImageSource()
                {
                    FontFamily = "FontAwesome",
                    Glyph = "\uF00C",
                    Size = 15,
                    Color = new Color(1, 1, 1, 1)
                }
            };
            // The string overloads bind against the item, the cell's own binding context.
            selectedButton.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");
            // Only the selected button is given an accessibility name, from LanguageNameAcc.
            selectedButton.SetBinding(AutomationProperties.NameProperty, "LanguageNameAcc");
            // A tap sends the row's LanguageId to the page-level command.
            selectedButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.CmdSelectLanguage", source: root.flLanguages));
            selectedButton.SetBinding(Button.CommandParameterProperty, "LanguageId");
            selectedButton.SetBinding(Button.TextProperty, "LanguageName");

            innerLayout.Children.Add(selectedButton);

            Button plainButton = new Button()
            {
                Padding = 0,
                BackgroundColor = (Color)Application.Current.Resources["ColorButtonBackground"],
                HeightRequest = (double)Application.Current.Resources["GameNewButtonHeight"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = (Color)Application.Current.Resources["ColorButtonText"]
            };
            // Same command, parameter and text as the selected button, but with plain colors and
            // no icon.
            plainButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected", converter: (IValueConverter)Application.Current.Resources["InverseBoolConverter"]));
            plainButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.CmdSelectLanguage", source: root.flLanguages));
            plainButton.SetBinding(Button.CommandParameterProperty, "LanguageId");
            plainButton.SetBinding(Button.TextProperty, "LanguageName");

            innerLayout.Children.Add(plainButton);

            // The frame's margin of 5 to the right and below spaces neighbouring cells.
            frame.Content = innerLayout;

            stackLayout.Children.Add(frame);

            // The outer stack is returned so its bound width applies to the whole cell.
            return stackLayout;
        }

        #endregion
    }
}
