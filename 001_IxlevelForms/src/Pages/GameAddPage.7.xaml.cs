using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalbeZo.Bases;
using Ixlevel.Forms.Pages.Login;
using Ixlevel.Forms.Services;
using Ixlevel.Forms.ViewModels;
using Ixlevel.Shared.Grpc.Json;
using Rg.Plugins.Popup.Extensions;
using PopupExtensions = Ixlevel.Forms.Popup.PopupExtensions;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GameAddPage : BaseContentPage
    {
        public GameAddPage()
        {
            // The null-forgiving operator only silences the compiler; a null draft would leave the
            // page bound to nothing.
            var viewModel = StorageService.GameDraft!;

            InitializeComponent();

            // Binding to the stored draft itself means edits change it directly.
            this.BindingContext = viewModel;
        }
    }
}
