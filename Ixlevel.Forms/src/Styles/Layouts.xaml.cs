/*
 * Code-behind for a XAML resource dictionary, filled when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Styles {
	public partial class Layouts : ResourceDictionary
    {
        public Layouts ()
		{
			// Loads the dictionary's entries from its paired XAML.
			InitializeComponent ();
		}
    }
}
