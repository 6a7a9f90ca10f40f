/*
 * Builds the page from compiled XAML, binds it to a FriendAddVM that receives the page itself,
 * exposes focusing the search bar, and sizes list cells from the avatar value.
 */
using System;
using Ixlevel.Forms.Converters;
using JalbeZo.Converters;
using Ixlevel.Forms.Helpers;
using IxlevelShared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalbeZo.Bases;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FriendAddPage : BaseContentPage
    {
        public FriendAddPage()
        {
            this.InitializeComponent();
            this.BindingContext = new FriendAddVM(this);
        }
        public void SetSearchFocus()
        {
            searchBar.Focus();
        }
        /// <summary>
        /// Each time a cell gets new data, its height is reset to UtilIxlevel's AvatarPPI plus 20;
        /// for example, an AvatarPPI of 60 gives a height of 80.
        /// </summary>
        void ViewCell_BindingContextChanged(object sender, System.EventArgs e)
        {
            ((ViewCell)sender).Height = UtilIxlevel.Current.AvatarPPI + 20;
        }
    }
}
