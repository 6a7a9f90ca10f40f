/*
 * Builds the page's compiled XAML view, then binds it to a view model.
 */
using JalbeZo.Bases;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPage : BaseContentPage
    {
        public ContactPage(bool showClose)
        {
            InitializeComponent();

            // The page and the close flag go to the view model, after InitializeComponent has
            // created the XAML elements.
            BindingContext = new ContactVM(this, showClose);
        }
    }
}
