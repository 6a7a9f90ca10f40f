using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalbeZo.Bases;
using Ixlevel.Forms.Templates;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GameAddPage : BaseContentPage
    {
        
    }

}
