using Ixlevel.Forms.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileEditPage : JalbeZo.Bases.BaseContentPage
    {
        public ProfileEditPage()
        {
            InitializeComponent();
            // Set after InitializeComponent so the XAML bindings resolve against this view model.
            BindingContext = new ProfileEditVM(this);
        }

        public event Action OnCloseClicked;
        public void Close_Clicked(object sender, EventArgs args)
        {
            // With no subscriber the tap does nothing; the page never closes itself.
            OnCloseClicked?.Invoke();
        }
    }
}
