/*
 * Builds the settings page from compiled XAML and binds it to a view model given the page itself.
 */
using JalbeZo.Bases;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BaseContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the XAML's controls exist when their bindings
            // resolve.
            BindingContext = new SettingsVM(this);
        }
    }
}
