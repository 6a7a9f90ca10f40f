using JalbeZo.Bases;
using Ixlevel.Forms.ControlTemplates;
using IxlevelShared;
using Xamarin.Forms;
using System.Runtime;
using IxlevelShared.Helpers;
using Xamarin.Essentials;
using JalbeZo.Helpers;

namespace Ixlevel.Forms.Pages
{
    public partial class GameAddPage : BaseContentPage
    {
        public GameAddPage(bssUser opponent)
        {
            
            InitializeComponent();

            // The view model gets this page so it can reach page members such as the add button.
            BindingContext = new GameAddVM(this, opponent);
        }

        public Button GetButtonAddGame()
        {
            return ButtonAddGame;
        }

        #region Close Clicked

        public event System.Action<string> OnCloseClicked;

        public void Close_Clicked(object sender, System.EventArgs args)
        {
            // Listeners always receive an empty string here.
            OnCloseClicked?.Invoke("");
        }

        #endregion

        private void Expander_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Expander raises PropertyChanged for many properties; only expand and collapse
            // changes are logged and saved.
            if (e.PropertyName.Equals("IsExpanded"))
            {
                Log.Current.WriteLine("IsExpanded" + ((Xamarin.CommunityToolkit.UI.Views.Expander)sender).CommandParameter + ": " + ((Xamarin.CommunityToolkit.UI.Views.Expander)sender).IsExpanded);
                // The preference key is "IsExpanded" plus the expander's CommandParameter, so each
                // expander needs a distinct parameter or they overwrite one another's saved state.
                Preferences.Set("IsExpanded" + ((Xamarin.CommunityToolkit.UI.Views.Expander)sender).CommandParameter , ((Xamarin.CommunityToolkit.UI.Views.Expander)sender).IsExpanded);
            }
        }
    }
}
