using JalbeZo.Bases;
using NavigationSam;
using Ixlevel.Forms.Utils;
using Ixlevel.Forms.Utils.IAP;
using Ixlevel.Forms.ViewModels.Screens.ScreenGame;
using Ixlevel.Forms.Views.Components.ExternalComponents;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GameAddPage : BaseContentPage
    {
        /// <summary>
        /// Builds the page from its compiled XAML; the page has no other setup of its own beyond
        /// what BaseContentPage provides.
        /// </summary>
        public GameAddPage()
        {   
            // Must run first, because named controls from the XAML are null until this call
            // creates them.
            InitializeComponent();
           
        }
    }
}
