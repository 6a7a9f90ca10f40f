/*
 * Code-behind for a Xamarin.Forms resource dictionary filled from its XAML.
 */
namespace Ixlevel.Forms.Styles
{
    public partial class Icons : Xamarin.Forms.ResourceDictionary
    {
        public Icons()
        {
            // Loads the XAML-defined resources; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
}
