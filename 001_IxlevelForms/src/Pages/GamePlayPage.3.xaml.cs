using JalbeZo.Bases;
using Newtonsoft.Json;
using Plugin.SimpleAudioPlayer;
using Ixlevel.Constants;
using Ixlevel.Enums;
using Ixlevel.Forms.Common;
using Ixlevel.Forms.Controls;
using Ixlevel.Forms.Factories;
using Ixlevel.Forms.Pages.Admin.Quiz.Question.Answer;
using Ixlevel.Forms.Pages.Game;
using Ixlevel.Models;
using Ixlevel.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    public partial class GamePlayPage : BaseContentPage
    {
    }
}
