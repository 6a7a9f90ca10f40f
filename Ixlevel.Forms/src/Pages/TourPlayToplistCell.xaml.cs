using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourPlayToplistCell : ViewCell
    {
        public TourPlayToplistCell()
        {
            InitializeComponent();
        }
    }
}
