using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JalbeZo.Bases
{
    /// <summary>
    /// Base of the pages. Hands appearing and disappearing on to a BaseViewModel binding context
    /// and runs its OnInit once, on the first appearing. Close_Clicked raises OnCloseClicked, which
    /// the opener (or PopupWizard) handles; pages that declare their own Close_Clicked or
    /// OnCloseClicked hide these.
    /// </summary>
    public class BaseContentPage : ContentPage
    {
        public event Action OnCloseClicked;

        public void Close_Clicked(object sender, EventArgs args)
        {
            OnCloseClicked?.Invoke();
        }

        /// <summary>
        /// Shows page modally (a sheet on iOS, full screen here), in a navigation page of its own:
        /// the sheet's title bar is its NavigationPage.TitleView, and it pushes further pages.
        /// </summary>
        public async Task PushModalSheetAsync(Page page)
        {
            await Navigation.PushModalAsync(new NavigationPage(page));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (BindingContext is BaseViewModel vm)
            {
                await vm.OnAppearing();
                if (!vm.IsInitialized)
                {
                    vm.IsInitialized = true;
                    await vm.OnInit(false);
                }
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            if (BindingContext is BaseViewModel vm)
            {
                await vm.OnDisappearing();
            }
        }
    }
}
