/*
 * Backs a XAML resource dictionary, compiled at build time, and loads its entries on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Fonts : ResourceDictionary
    {
        public Fonts()
        {
            // Fills this dictionary with the resources declared in the matching XAML.
            InitializeComponent();
        }
    }
}
