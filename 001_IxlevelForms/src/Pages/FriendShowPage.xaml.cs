using JalbeZo.Bases;
using IxlevelShared;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FriendShowPage : BaseContentPage
    {
        /// <summary>
        /// Throws if friend is null, so every page always has a friend for its view model;
        /// HasBackButton picks a back button over the right-hand close text.
        /// </summary>
        public FriendShowPage( bssFriend friend , bool HasBackButton)
        {
            InitializeComponent();

            if (friend == null)
            {
                throw new Exception("Du skal sætte Friend property for at denne side fungerer!");
            }

            xTitle.HasBackButton = HasBackButton;

            if (HasBackButton)
            {
                // Blanking the right button text hides the close button when navigating back
                // instead.
                xTitle.ButtonRightText = "";
            }

            BindingContext = new FriendShowVM(this, friend);
        }

        public event Action OnCloseClicked;

        /// <summary>
        /// Only raises OnCloseClicked; the host decides how to close, and nothing happens if no
        /// handler is attached.
        /// </summary>
        public void Close_Clicked(object sender, EventArgs args)
        {
            OnCloseClicked?.Invoke();
        }
    }
}
