using JalbeZo;
using JalbeZo.Abstracts;
using JalbeZo.Bases;
using JalbeZo.Interfaces;
using NavigationSam;
using Plugin.SimpleAudioPlayer;
using Ixlevel.Dto;
using Ixlevel.Enums;
using Ixlevel.Extensions;
using Ixlevel.Forms.Models;
using Ixlevel.Forms.Pages.InAppBillings;
using Ixlevel.Forms.Pages.Popups;
using Ixlevel.Forms.ViewModels.Achievements;
using Ixlevel.Forms.ViewModels.Tests;
using IxlevelShared.Api;
using IxlevelShared.Data.Entities;
using IxlevelShared.Dto;
using IxlevelShared.Platform;
using IxlevelShared.ViewModelData;
using IxlevelShared.ViewModelData.Game;
using IxlevelShared.ViewModelData.ShowFriends;
using IxlevelShared.ViewModelData.SpreadGame;
using IxlevelShared.ViewModelData.Tests;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Pages/Test/Timing/GamePlayPage2.xaml")]
    public partial class GamePlayPage2 : BaseContentPage
    {
    }
}
