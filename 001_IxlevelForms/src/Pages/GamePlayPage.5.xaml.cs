using AiForms.NavigationSam;
using JalbeZo.Bases;
using Ixlevel.Forms.Helpers;
using Ixlevel.Forms.Pages.Score;
using Ixlevel.Forms.Resources;
using Ixlevel.Forms.ViewModels;
using Ixlevel.Shared.BusinessAccess.Service;
using Ixlevel.Shared.Domain;
using Ixlevel.Shared.Domain.Service;
using Ixlevel.Shared.Helpers;
using Ixlevel.Shared.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GamePlayPage : BaseContentPage
	{
	}
}
