using JalbeZo.Bases;
using Ixlevel.Forms.Helpers;
using IxlevelShared;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FriendsPage : BaseContentPage
    {
        #region CTOR
        /// <summary>
        /// With useAsPicker true, the view model handles taps as picks; with the default false, the
        /// same page serves as a plain friend list.
        /// </summary>
        public FriendsPage(bool useAsPicker = false)
        {
            InitializeComponent();

            // InitializeComponent must run first so the XAML bindings exist before the context is
            // set.
            BindingContext = new FriendsVM(this, useAsPicker);
        }
        #endregion

        /// <summary>
        /// Delegate until picked a friend
        /// </summary>
        public event Action<bssFriend> OnFriendPicked;

        /// <summary>
        /// Returns the picked friend
        /// </summary>
        /// <param name="f"></param>
        public void Friend_Picked(bssFriend f)
        {
            // Nothing happens when no handler is subscribed.
            OnFriendPicked?.Invoke(f);
        }

        /// <summary>
        /// Sets the height of a cell
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewCell_BindingContextChanged(object sender, EventArgs e)
        {
            ((ViewCell)sender).Height = UtilIxlevel.Current.AvatarPPI + 20;
        }
    }
}
