/*
 * Builds a page from compiled XAML, hides its navigation bar, and binds it to a view model created
 * with the page itself.
 */
using JalbeZo.Bases;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FacebookReAuthPage : BaseContentPage
    {
        public FacebookReAuthPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            // The view model is given this page instance when it is constructed.
            BindingContext = new FacebookReAuthVM(this);
        }
    }
}
