using JalbeZo;
using JalbeZo.Bases;
using JalbeZo.Controls;
using Newtonsoft.Json.Linq;
using Ixlevel.Forms.Client;
using Ixlevel.Forms.Extensions;
using Ixlevel.Forms.Models;
using Ixlevel.Forms.Utils;
using IxlevelShared;
using IxlevelShared.Helpers;
using IxlevelShared.Interfaces;
using IxlevelShared.Modals;
using IxlevelShared.Stores;
using RosettaStone.Core.Requests;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GamePlayPage2 : BaseContentPage
    {
    }
}
