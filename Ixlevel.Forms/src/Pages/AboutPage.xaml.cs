/*
 * Loads the compiled XAML, binds a view model built from this page, and forwards close clicks to
 * subscribers.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalbeZo.Bases;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : BaseContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
            this.BindingContext = new AboutVM(this);
        }

        public event Action<string> OnCloseClicked;
        /// <summary>
        /// Subscribers receive an empty string; without subscribers the click does nothing.
        /// </summary>
        private void Close_Clicked(object sender, EventArgs args) => OnCloseClicked?.Invoke("");
    }
}
