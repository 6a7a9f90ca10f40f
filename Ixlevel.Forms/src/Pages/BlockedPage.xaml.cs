/*
 * Builds a page from compiled XAML, binds it to a BlockedVM given the page itself, and passes
 * close clicks on to OnCloseClicked subscribers.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using JalbeZo.Bases;
using JalbeZo.Behaviours;
using JalbeZo.Controls;
using JalbeZo.Converters;

using Ixlevel.Forms.Controls;
using Ixlevel.Forms.Converters;
using Ixlevel.Forms.Templates;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BlockedPage : BaseContentPage
	{
		public event Action<string> OnCloseClicked;

		public BlockedPage ()
		{
			InitializeComponent ();

			this.BindingContext = new BlockedVM(this);
		}

		void Close_Clicked(object sender, EventArgs args)
		{
			// Passes an empty string, and does nothing when no handler is attached.
			OnCloseClicked?.Invoke("");
		}
	}
}
