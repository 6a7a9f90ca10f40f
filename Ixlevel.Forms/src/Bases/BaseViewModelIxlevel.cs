/*
 * Base view model that subscribes its OnPackageReceived handler to Socket.Current's package event
 * when a page appears and removes it on disappearing, unless IsPackageHookPermanent keeps it
 * attached. Subclasses override OnPackageReceived to react to incoming packages. The popup helpers
 * push a popup through PopupNavigation and poll every 100 ms until the popup's OnAnswered callback
 * stores a non-negative answer, which becomes the result. NavigationPageIxlevel skips base size
 * allocation while IgnoreLayoutChange is set.
 */
using JalbeZo.Bases;
using JalbeZo.Helpers;
using IxlevelShared;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using System.Linq.Expressions;
using Ixlevel.Forms.Helpers;
using Ixlevel.Forms.Templates;

namespace Ixlevel.Forms.Bases {
    public class BaseViewModelIxlevel : BaseViewModel {


        /// <summary>
        /// When true, the handler is not removed on disappearing, and OnAppearing only adds it
        /// while IsInitialized is false, so it is not subscribed again once IsInitialized is true.
        /// </summary>
        public bool IsPackageHookPermanent { get; set; }


        /// <summary>
        /// Called just before the current page has appeared on the screen.
        /// </summary>
        public async override Task OnAppearing() {   
            // Non-permanent hooks are added on every appearance and paired with the removal in
            // OnDisappearing, keeping one subscription per visible page.
            if (!IsPackageHookPermanent) {
                Log.Current.WriteLine("Hooking up OnPackageReceived()");
                Socket.Current.OnPackageReceived += OnPackageReceived;
            }
            else if (!IsInitialized) {
                Log.Current.WriteLine("Hooking up PERMANENT OnPackageReceived()");
                Socket.Current.OnPackageReceived += OnPackageReceived;
            }
            IsVisible = true;
            await base.OnAppearing(); 
            Log.Current.WriteLine("IsConnected: " + Socket.Current.IsConnected.ToString());
        }

        /// <summary>
        /// Called just before the current page has gone from the screen.
        /// </summary>
        public async override Task OnDisappearing() {
            // Permanent hooks are left attached here and keep receiving packages while the page is
            // hidden.
            if (!IsPackageHookPermanent) {
                Log.Current.WriteLine("Unhooking OnPackageReceived()");
                Socket.Current.OnPackageReceived -= OnPackageReceived;
            }

            await base.OnDisappearing();
        }

        

        /// <summary>
        /// Receives package from the socket.
        /// </summary>
        public virtual void OnPackageReceived(bssPackageEventArgs e) { 

        }

        public async Task<int> UIPopupAlert() {
            // Default confirmation passes the same string as both title and message.
            return await UIPopupAlert("AlertAreYouSure", "AlertAreYouSure", "Yes", "No");
        }

        public async Task<int> UIPopupAlert(SocialLoginPopup popup) {
            return await UIPopupAlert(popup.Title, popup.Message, popup.Button, "");
        }

        /// <summary>
        /// One "Okay" button.
        /// </summary>
        public async Task<int> UIPopupAlert(string title, string message) {
            return await UIPopupAlert(title, message, "Okay", "");
        }

        public async Task<int> UIPopupAlert(string title, string message, string button1) {
            return await UIPopupAlert(title, message, button1, "");
        }

        /// <summary>
        /// The answer starts at -1, so any negative value means "not yet answered"; if OnAnswered
        /// never supplies 0 or more, this method never completes.
        /// </summary>
        public async Task<int> UIPopupAlert(string title, string message, string button1, string button2) {
            var answer = -1;
            var popup = new PopupAlert(title, message, button1, button2);
            popup.OnAnswered += (a) => {
                answer = a;
            };
            await PopupNavigation.Instance.PushAsync(popup);
            while(answer < 0) {
                // The sleep runs on a pool thread via Task.Run, so the caller's thread is not
                // blocked between the 100 ms checks.
                await Task.Run(() => {
                    System.Threading.Thread.Sleep(100);
                });
            }
            return answer;
        }

        /// <summary>
        /// Same polling pattern as the four-argument UIPopupAlert, with photo and categories passed
        /// to the popup.
        /// </summary>
        public async Task<int> UIPopupGameConfirm(string title, string photo, string message, string categories, string button1, string button2) {
            var answer = -1;
            var popup = new PopupGameConfirm(title, photo, message, categories, button1, button2);
            popup.OnAnswered += (a) => {
                answer = a;
            };
            await PopupNavigation.Instance.PushAsync(popup);
            while (answer < 0) {
                await Task.Run(() => {
                    System.Threading.Thread.Sleep(100);
                });
            }
            return answer;
        }

        public async Task<int> UIPopupNotification(string photo, string message) {
            var answer = -1;
            var popup = new PopupNotification(photo, message);
            popup.OnAnswered += (a) => {
                answer = a;
            };
            await PopupNavigation.Instance.PushAsync(popup);
            while (answer < 0) {
                await Task.Run(() => {
                    System.Threading.Thread.Sleep(100);
                });
            }
            return answer;
        }

        /// <summary>
        /// Returns true once the popup is pushed, without waiting for it to close.
        /// </summary>
        public async Task<bool> UIPopupPhoto(string photo, string type = "ProfileFull") {
            var popup = new PopupPhoto(photo, type);
            await PopupNavigation.Instance.PushAsync(popup);
            return true;
        }

        /// <summary>
        /// Does not wait for a choice: answered is invoked later from OnAnswered with the chosen
        /// string, and may be null.
        /// </summary>
        public async Task<bool> UIPopupActionSheet(string title, string message, string buttons, Action<string> answered) {
            var popup = new PopupActionSheet(title, message, buttons);
            popup.OnAnswered += (a) => {
                answered?.Invoke(a);
            };
            await PopupNavigation.Instance.PushAsync(popup);
            return true;
        }
    }

    public class NavigationPageIxlevel : NavigationSam.NavigationPageSam {

        public NavigationPageIxlevel() {}

        public NavigationPageIxlevel(Xamarin.Forms.Page root) : base(root) {}

        /// <summary>
        /// This will disable the OnSizedAllocated event to be triggered for certain events.
        /// </summary>
        public bool IgnoreLayoutChange { get; set; }


        /// <summary>
        /// While IgnoreLayoutChange is true, size changes never reach the base layout handling.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height) {
            if(!IgnoreLayoutChange) {
                base.OnSizeAllocated(width, height);
            }
        }
    }
}
