using System;
using System.Linq;
using JalbeZo;
using JalbeZo.Bases;
using Ixlevel.Forms.Helpers;
using IxlevelShared;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourPlayPage : BaseContentPage
    {
        public event Action OnCloseClicked;
        public TourPlayPage(int tournementId)
        {
            InitializeComponent();
            BindingContext = new TourPlayPageVM(this, tournementId);
        }

        public void Close_Clicked(object sender, EventArgs args)
        {
            // The null check lets the page close quietly when no host has subscribed.
            OnCloseClicked?.Invoke();
        }

        public void ScrollToSelf()
        {
            var vm = (TourPlayPageVM)BindingContext;
            // Single throws when the leaderboard has no row for the signed-in user or has more
            // than one, so this should only run once the list holds exactly one entry for them.
            var self = vm.Toplist.Single(p => p.UserId == Session.Current.User.UserId);
            Toplist.ScrollTo(self, ScrollToPosition.Center, true);
        }
    }
}
