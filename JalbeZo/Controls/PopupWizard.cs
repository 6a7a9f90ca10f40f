using System;
using System.Collections.Generic;
using JalbeZo.Bases;
using Xamarin.Forms;

namespace JalbeZo.Controls
{
    /// <summary>
    /// Shows pages one after the other inside one modal page: it takes over the current page's
    /// content, binding context and background. When that page's Close_Clicked runs, the next page
    /// follows; after the last, OnFinished runs (the opener closes the wizard there). The shown
    /// page gets the wizard's appearing and disappearing, so its view model runs as on its own.
    /// </summary>
    public class PopupWizard : ContentPage
    {
        public event Action OnFinished;

        readonly List<Page> pages;
        int index = -1;
        bool isShown;

        public PopupWizard(List<Page> pages)
        {
            this.pages = pages;
            ShowNext();
        }

        Page CurrentPage => index >= 0 && index < pages.Count ? pages[index] : null;

        void ShowNext()
        {
            var previous = CurrentPage;
            if (previous is BaseContentPage previousBase)
                previousBase.OnCloseClicked -= ShowNext;
            if (isShown)
                previous?.SendDisappearing();

            index++;
            var page = CurrentPage;
            if (page == null)
            {
                OnFinished?.Invoke();
                return;
            }
            if (page is BaseContentPage pageBase)
                pageBase.OnCloseClicked += ShowNext;
            var contentPage = page as ContentPage;
            NavigationPage.SetHasNavigationBar(this, NavigationPage.GetHasNavigationBar(page));
            BackgroundImageSource = contentPage?.BackgroundImageSource;
            Title = page.Title;
            BindingContext = page.BindingContext;
            Content = contentPage?.Content;
            if (isShown)
                page.SendAppearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            isShown = true;
            CurrentPage?.SendAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isShown = false;
            CurrentPage?.SendDisappearing();
        }
    }
}
