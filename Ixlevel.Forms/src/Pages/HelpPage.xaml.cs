/*
 * Help page built from compiled XAML and bound to a HelpVM that is handed the page itself; tapping
 * close raises OnCloseClicked for whoever subscribed.
 */
using System;
using JalbeZo.Bases;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : BaseContentPage
    {
        #region Events

        public event Action<string> OnCloseClicked;

        #endregion

        public HelpPage()
        {
            InitializeComponent();

            BindingContext = new HelpVM(this);
        }

        private void Close_Clicked(
            object sender,
            EventArgs args)
        {
            // The null-conditional call makes a tap with no subscribers do nothing.
            OnCloseClicked?.Invoke("");
        }
    }
}
