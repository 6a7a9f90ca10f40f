/*
 * Shows a compiled XAML shop page whose bindings use a ShopVM built with this page, and relays
 * close-button clicks to OnCloseClicked subscribers.
 */
using JalbeZo.Bases;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class ShopPage : BaseContentPage
    {
        public ShopPage()
        {
            InitializeComponent();
            BindingContext = new ShopVM( this, true );
        }

        public event Action OnCloseClicked;

        public void Close_Clicked( object sender, EventArgs args )
        {
            // If no handler is subscribed, the click does nothing.
            OnCloseClicked?.Invoke();
        }
    }
}
