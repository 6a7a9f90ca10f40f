/*
 * Builds a XAML page, gives its view model a reference to the page, and raises OnCloseClicked from
 * a public click handler.
 */
using System;
using JalbeZo.Bases;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfileCreatePage : BaseContentPage
	{
		public ProfileCreatePage()
		{
			InitializeComponent();
            BindingContext = new ProfileCreateVM(this);
		}

        public event Action OnCloseClicked;

        public void Close_Clicked(object sender, EventArgs args)
        {
            // With no subscribers the null-conditional call does nothing.
            OnCloseClicked?.Invoke();
        }
	}
}
