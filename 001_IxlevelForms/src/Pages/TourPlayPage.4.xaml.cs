using Ixlevel.Forms.Components;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalbeZo.Bases;
using IxlevelShared.Models;
using Ixlevel.Forms.Bases;
using System.Web.Services.Description;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourPlayPage : BaseContentPage
    {
    }
}
