using Ixlevel.Forms.Popup.Lists;
using IxlevelShared.Forms;

namespace Ixlevel.Forms.Pages;

using System.Net.Http;
using JalbeZo.Bases;
using JalbeZo.Popup;
using Interfaces;
using NavigationSam;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

/// <summary>
///     Page for adding quiz
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class GameAddPage : BaseContentPage
{
	public GameAddPage(Quiz quiz)
    {
	    
    }
}
