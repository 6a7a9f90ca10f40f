/*
 * Builds the page, times creating its BasicVM view model, and passes close-button clicks on to
 * OnCloseClicked subscribers.
 */
using System;
using JalbeZo.Bases;
using JalbeZo.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasicPage : BaseContentPage
    {
        public BasicPage()
        {
            InitializeComponent();

            // The matching key in Start and Stop limits the timed span to view-model creation,
            // after InitializeComponent has run.
            Timing.Current.Start("GamePageCreateVM");
            BindingContext = new BasicVM(this);
            Timing.Current.Stop("GamePageCreateVM");
        }

        public event Action OnCloseClicked;
        public void Close_Clicked(object sender, EventArgs args)
        {
            // With no subscribers, a click does nothing.
            if (OnCloseClicked != null)
                OnCloseClicked();
        }
    }
}
