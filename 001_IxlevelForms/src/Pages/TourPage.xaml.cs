using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalbeZo.Bases;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourPage : BaseContentPage
    {
        public TourPage()
        {
            InitializeComponent();
            // Layout is built first so bindings from the view model attach to existing controls.
            BindingContext = new TourPageVM(this);
        }
    }
}
