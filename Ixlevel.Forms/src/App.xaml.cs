/*
 * The App class picks the start page and reacts to lifecycle events and network changes. OnStart
 * subscribes Connectivity_Changed, and both connectivity paths end in
 * UIUpdateConnectivity(NetworkAccess). That method shows or hides one blocking no-Internet popup.
 * It keeps Socket.Current.IsNoInternetPopupVisible and the popupNoInternet field in step, so a
 * later removal targets the popup that was pushed. OnSleep disconnects the socket, and OnResume
 * reconnects it and re-checks connectivity.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using JalbeZo.Helpers;
using Ixlevel.Forms.Helpers;
using Ixlevel.Forms.Pages;
using Rg.Plugins.Popup.Services;
using NavigationSam;
using Ixlevel.Forms.Popups;
using Application = Xamarin.Forms.Application;

namespace Ixlevel.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Stays null until access first drops to None; RemovePageAsync later needs this exact
        /// instance.
        /// </summary>
        PopupNoInternet popupNoInternet;

        public App()
        {
            // Xamarin Forms related
            InitializeComponent();

            // With the app as its own binding context, XAML bindings in App resources resolve
            // against App.
            BindingContext = this;
            // On Android, the window resizes when the soft keyboard opens, so page content shrinks
            // instead of being covered.
            Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            // Ads service
            Ads.Current.Init();

            // Sound service
            if (Settings.Current.UseSound) Sound.Current.InitAsync();

            // Start on Main page, if logged in and Android, otherwise start on Log in page
            if (Session.Current.HasUser && Device.RuntimePlatform == Device.Android)
            {
                // Only Android with a stored user skips login; on iOS, a signed-in user still
                // lands on UserLoginPage.
                MainPage = new NavigationPageSam(new MainPage());
            }
            else
            {
                MainPage = new NavigationPageSam(new UserLoginPage());
            }
        }

        protected void LoadStyles()
        {
            // This is to force dictionary be initialized!
            ResourceDictionary rd = new ResourceDictionary();
            int numMerged = 0;
            foreach(ResourceDictionary d in dictionary.MergedDictionaries)
            {
                numMerged++;
            }
        }

        /// <summary>
        /// Handles Connectivity events subscribed in OnStart; it logs the event's profiles and
        /// passes only its access level on.
        /// </summary>
        private async void Connectivity_Changed(object sender, ConnectivityChangedEventArgs e)
        {
            Log.Current.WriteLine("** Connectivity changed!");
            foreach (var profile in e.ConnectionProfiles)
            {
                Log.Current.WriteLine("** > " + profile.ToString());
            }
            var access = e.NetworkAccess;
            Log.Current.WriteLine("** > Access: " + access.ToString());
            await UIUpdateConnectivity(access);
        }

        /// <summary>
        /// Reads the current state straight from Connectivity because no event arguments are
        /// available, as when it is called from OnResume.
        /// </summary>
        protected async Task UIUpdateConnectivity()
        {
            Log.Current.WriteLine("Forcing UIUpdateConnectivity() change!");
            var profiles = Connectivity.ConnectionProfiles;
            foreach (var profile in profiles)
            {
                Log.Current.WriteLine("> " + profile.ToString());
            }
            var access = Connectivity.NetworkAccess;
            Log.Current.WriteLine("Access: " + access.ToString());
            await UIUpdateConnectivity(access);
        }

        /// <summary>
        /// Only NetworkAccess.None counts as lost; Local, ConstrainedInternet, Unknown and Internet
        /// all take the removal branch. For example, the sequence None, None, Internet pushes one
        /// popup, skips the second push, then removes the popup.
        /// </summary>
        protected async Task UIUpdateConnectivity(NetworkAccess access)
        {
            if (access == NetworkAccess.None)
            {
                // Lost Internet
                if (!Socket.Current.IsNoInternetPopupVisible)
                {
                    // The flag is set before the awaited push, so a call that arrives during the
                    // animation sees it and adds no second popup.
                    Socket.Current.IsNoInternetPopupVisible = true;

                    Log.Current.WriteLine("Adding blocking popup about no Internet ...");
                    popupNoInternet = new PopupNoInternet();
                    await PopupNavigation.Instance.PushAsync(popupNoInternet, true);
                }
                else
                {
                    Log.Current.WriteLine("We are NOT adding blocking popup about no Internet ... as it is already visible!");
                }
            }
            else
            {
                // Got Internet!
                if (Socket.Current.IsNoInternetPopupVisible)
                {
                    try
                    {
                        // The flag is cleared before removal, so if RemovePageAsync throws, the
                        // exception is only logged and the flag stays false.
                        Socket.Current.IsNoInternetPopupVisible = false;

                        Log.Current.WriteLine("Removing blocking popup about no Internet ...");
                        await PopupNavigation.Instance.RemovePageAsync(popupNoInternet);
                    }
                    catch (Exception ex)
                    {
                        Log.Current.Exception(ex);
                    }
                }
            }
        }

        protected override void OnStart()
        {
            Log.Current.WriteLine("App.OnStart()");

            AppState.Current.SetState(AppStates.Started);

            // The handler is added here, not in the constructor.
            Connectivity.ConnectivityChanged += Connectivity_Changed;

            Socket.Current.ConnectServer(); // this is async but not awaited

            base.OnStart();
        }

        protected override void OnSleep()
        {
            Log.Current.WriteLine("App.OnSleep()");

            // The state is marked background and the socket flagged before it disconnects; the
            // OnSleep callbacks then run against a disconnected socket.
            AppState.Current.SetState(AppStates.Backgroung);

            Socket.Current.IsBackgrounded = true;

            Socket.Current.DisconnectServer();

            AppState.Current.OnSleep?.Invoke();

            Log.Current.WriteLine("App is now in the background!");

            base.OnSleep();
        }

        protected override void OnResume()
        {
            Log.Current.WriteLine("App.OnResume()");

            // The resume steps reverse the sleep order: the socket reconnects, then the OnResume
            // callbacks run, and the Active state is set last.
            Socket.Current.IsBackgrounded = false;
            Socket.Current.ConnectServer(); // this is async but not awaited

            AppState.Current.OnResume?.Invoke();

            AppState.Current.SetState(AppStates.Active);

            Log.Current.WriteLine("App is now active!");

            // This is not awaited, so OnResume returns before the connectivity check or any popup
            // push completes.
            Task.Run(async () =>
            {
                await UIUpdateConnectivity(); // do import lookup of internet and possibly add blocking popup
            });

            base.OnResume();
        }
    }
}
