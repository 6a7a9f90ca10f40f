/*
 * Login page built from compiled XAML, bound to a view model that receives the page itself, and
 * raising OnCloseClicked when the close control is clicked.
 */
using System;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserLoginPage : JalbeZo.Bases.BaseContentPage
    {
        public event Action<string> OnCloseClicked;
        public UserLoginPage()
        {
            InitializeComponent();
            BindingContext = new UserLoginVM(this) ;
        }
        private void Close_Clicked(object sender, EventArgs args)
        {
            // With no subscriber the call is skipped; subscribers always receive an empty string.
            this.OnCloseClicked?.Invoke("");
        }

        private void AppleSignInButton_SignIn(object sender, EventArgs e)
        {
            
        }
    }
}
