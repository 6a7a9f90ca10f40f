/*
 * Decides whether one-off screens such as onboarding pages and permission prompts should appear,
 * by keeping flags and show counters in Xamarin.Essentials Preferences so the answers survive
 * restarts. Each ShouldShow method builds a key from a fixed prefix, a mode tag and the caller's
 * key, plus a version, session or day suffix where the mode needs one. A normal call reads the
 * flag, sets it, and reports whether it was unset. ShowWelcome and PopupPushNotifications use
 * these checks to collect pages, then push them as one PopupWizard modal on the main thread. The
 * session and day suffixes live in fields, so they stay stable only while the same instance is
 * used.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using JalbeZo.Helpers;
using JalbeZo.Controls;
using Ixlevel.Forms.Extensions;
using Ixlevel.Forms.Pages;

namespace Ixlevel.Forms.Helpers
{
    public class OnboardingHelper
    {
        /// <summary>
        /// Prefix for every key this class writes; changing any part of these key strings means
        /// flags already stored on devices are no longer found, and every screen counts as unseen
        /// again.
        /// </summary>
        string ShouldShowPrefix = "ShouldShow";
        /// <summary>
        /// Empty until the first ShouldShowBySession call, which fills it from the current tick
        /// count; the value then lasts as long as this instance, and each new instance starts a new
        /// session.
        /// </summary>
        string SessionUID = "";
        /// <summary>
        /// Filled on the first ShouldShowByDay call from the local year, month and day and then
        /// kept, so an instance alive past midnight still uses the day it started with.
        /// </summary>
        string DayUID = "";

        public OnboardingHelper()
        {
        }

        /// <summary>
        /// Returns true on the first non-query call for a key and false afterwards, since the flag
        /// is stored before returning. With onlyReturnState the stored flag comes back unchanged,
        /// so true there means the screen has already been claimed, not that it should show. Any
        /// Preferences error is logged and yields false.
        /// </summary>
        public bool ShouldShowOnce(string key, bool onlyReturnState = false)
        {
            var realKey = ShouldShowPrefix + "_Once_" + key;

            #region Checking if user should see this onboarding - returns true once!
            try
            {
                if (onlyReturnState)
                {
                    return Preferences.Get(realKey, false);
                }
                else
                {
                    if (!Preferences.Get(realKey, false))
                    {
                        Preferences.Set(realKey, true);
                        Log.Current.WriteLine("Checking key '" + realKey + "' = TRUE");
                        return true;
                    }
                    else
                    {
                        Log.Current.WriteLine("Checking key '" + realKey + "' = FALSE");
                        return false;
                    }
                }
            }
            catch(System.Exception ex)
            {
                Log.Current.Exception(ex);
            }
            // Reached only after an exception was caught and logged.
            return false;
            #endregion 
        }

        /// <summary>
        /// Works like ShouldShowOnce, but the key ends with the app version, so after an update
        /// every key starts unset again and the first call per version returns true. Unlike
        /// ShouldShowOnce, Preferences errors are not caught here and reach the caller.
        /// </summary>
        public bool ShouldShowByVersion(string key, bool onlyReturnState = false) // checks per version - check once per each version!
        {
            var realKey = ShouldShowPrefix + "_ByVersion_" + key + "_" + Util.Current.GetAppVersion();

            #region Checking if user should see this onboarding
            if (onlyReturnState)
            {
                return Preferences.Get(realKey, false);
            }
            else
            {
                if (!Preferences.Get(realKey, false))
                {
                    Preferences.Set(realKey, true);
                    Log.Current.WriteLine("Checking key '" + realKey + "' = TRUE");
                    return true;
                }
                else
                {
                    Log.Current.WriteLine("Checking key '" + realKey + "' = FALSE");
                    return false;
                }
            }
            #endregion
        }

        /// <summary>
        /// Claims a key once per session and can also cap and space out how often that claim
        /// returns true. The per-session flag is set before the counter is touched, so the counter
        /// rises at most once per session, and only when maxShows is positive. With maxShows 0
        /// every first call in a session returns true.
        /// </summary>
        public bool ShouldShowBySession(string key, int maxShows=0, int maxShowsInterval=1, bool onlyReturnState = false)
        {
            if (SessionUID.Equals(""))
            {
                SessionUID = "Session-" + System.DateTime.Now.Ticks.ToString();
            }

            var realKey = ShouldShowPrefix + "_BySession_" + key + "_" + SessionUID;
            // No session suffix, so this count is shared by all sessions for the key and is never
            // reset in this class.
            var realKeyCountShows = ShouldShowPrefix + "_BySession_" + key;

            #region Checking if user should see this onboarding
            if (onlyReturnState)
            {
                return Preferences.Get(realKey, false);
            }
            else
            {
                if (!Preferences.Get(realKey, false))
                {
                    Preferences.Set(realKey, true);

                    if (maxShows > 0)
                    {
                        var countShows = Preferences.Get(realKeyCountShows, 0);
                        countShows++;
                        Preferences.Set(realKeyCountShows, countShows);
                        // Example with maxShows 3 and maxShowsInterval 5: the limit is 15, counts
                        // 5, 10 and 15 return true, other counts up to 15 return false, and every
                        // count above 15 returns false. With an interval of 0 the limit is 0, so
                        // the count, which is at least 1 after the increment, lands here and the
                        // modulo below is never reached.
                        if (countShows > (maxShows * maxShowsInterval))
                        {
                            Log.Current.WriteLine("Checking key '" + realKey + "' = (countShows ("+countShows+") > (maxShows * maxShowsInterval) ("+(maxShows * maxShowsInterval)+") = FALSE");
                            return false;
                        } 
                        else // counter is inside (maxShows * maxShowsInterval) -> check interval!
                        {
                            // True only on every maxShowsInterval-th counted session; with the
                            // default interval of 1, every session up to maxShows returns true.
                            if ((countShows % maxShowsInterval) == 0) // after hit -> interval HIT!
                            {
                                Log.Current.WriteLine("Checking key '" + realKey + "' = (countShows ("+countShows+") > (maxShows * maxShowsInterval) ("+(maxShows * maxShowsInterval)+") = TRUE (interval of "+maxShowsInterval+" was hit!)");
                                return true;
                            }
                            else
                            {
                                Log.Current.WriteLine("Checking key '" + realKey + "' = (countShows ("+countShows+") > (maxShows * maxShowsInterval) ("+(maxShows * maxShowsInterval)+") = FALSE (interval of "+maxShowsInterval+" was NOT hit!)");
                                return false; // interval of 1*10, 2*15, 3*20... has not been hit ... 
                            }
                        }
                    }
                    else // no limit
                    {
                        Log.Current.WriteLine("Checking key '" + realKey + "' = TRUE");
                        return true;
                    }
                }
                else
                {
                    // Already claimed in this session, including sessions whose claim returned
                    // false because of the limit or interval.
                    Log.Current.WriteLine("Checking key '" + realKey + "' = FALSE");
                    return false;
                }
            }
            #endregion
        }

        /// <summary>
        /// Same as ShouldShowBySession with a calendar day in place of the session: the flag is
        /// claimed once per day and, when maxShows is positive, the shared counter rises once per
        /// day. With 3 and 5, as PopupPushNotifications passes, true comes on the 5th, 10th and
        /// 15th counted day and never after.
        /// </summary>
        public bool ShouldShowByDay(string key, int maxShows=0, int maxShowsInterval=1, bool onlyReturnState = false)
        {
            if (DayUID.Equals(""))
            {
                // Month and day are not zero-padded, and the date is the device's local date.
                DayUID = "Day-" + System.DateTime.Now.Year.ToString() +"."+ System.DateTime.Now.Month.ToString() +"."+ System.DateTime.Now.Day.ToString();
            }

            var realKey = ShouldShowPrefix + "_ByDay_" + key + "_" + DayUID;
            // Shared by every day for this key, so it counts days across the app's whole stored
            // history.
            var realKeyCountShows = ShouldShowPrefix + "_ByDay_" + key;

            #region Checking if user should see this onboarding
            if (onlyReturnState)
            {
                return Preferences.Get(realKey, false);
            }
            else
            {
                if (!Preferences.Get(realKey, false))
                {
                    Preferences.Set(realKey, true);

                    if (maxShows > 0)
                    {
                        var countShows = Preferences.Get(realKeyCountShows, 0);
                        countShows++;
                        Preferences.Set(realKeyCountShows, countShows);
                        // Same limit and interval rule as the session version; the count here is
                        // days on which a claim was made.
                        if (countShows > (maxShows * maxShowsInterval))
                        {
                            Log.Current.WriteLine("Checking key '" + realKey + "' = (countShows ("+countShows+") > (maxShows * maxShowsInterval) ("+(maxShows * maxShowsInterval)+") = FALSE");
                            return false;
                        } 
                        else // counter is inside (maxShows * maxShowsInterval) -> check interval!
                        {
                            if ((countShows % maxShowsInterval) == 0) // after hit -> interval HIT!
                            {
                                Log.Current.WriteLine("Checking key '" + realKey + "' = (countShows ("+countShows+") > (maxShows * maxShowsInterval) ("+(maxShows * maxShowsInterval)+") = TRUE (interval of "+maxShowsInterval+" was hit!)");
                                return true;
                            }
                            else
                            {
                                Log.Current.WriteLine("Checking key '" + realKey + "' = (countShows ("+countShows+") > (maxShows * maxShowsInterval) ("+(maxShows * maxShowsInterval)+") = FALSE (interval of "+maxShowsInterval+" was NOT hit!)");
                                return false; // interval of 1*10, 2*15, 3*20... has not been hit ... 
                            }
                        }
                    }
                    else // no limit
                    {
                        Log.Current.WriteLine("Checking key '" + realKey + "' = TRUE");
                        return true;
                    }
                }
                else
                {
                    Log.Current.WriteLine("Checking key '" + realKey + "' = FALSE");
                    return false;
                }
            }
            #endregion
        }

        /// <summary>
        /// Collects the welcome, update and login-conversion pages in that order and shows them
        /// together. Each ShouldShow check claims its flag even when the page it guards is then
        /// left out, so an install that already had a username or Facebook id never gets the
        /// welcome page later. Returns whether any page was queued; the popup itself opens later on
        /// the main thread.
        /// </summary>
        public bool ShowWelcome(Page parent)
        {
            var pages = new List<Page>();
            var permissions = DependencyService.Get<IPermissions>();
            try
            {
                if (ShouldShowOnce("Welcome"))
                {
                    var oldFBId = permissions.GetSettingsFacebookId();
                    var oldUsername = permissions.GetSettingsUsername();

                    // The welcome page is only for installs with neither an old Facebook id nor an
                    // old username read through IPermissions.
                    if (oldFBId == 0 && oldUsername.Equals("")) // not logged in and there is no old username ... show welcome page!
                    {
                        pages.Add(new WelcomePage());
                    }
                }
                if (ShouldShowByVersion("AppUpdatePage"))
                {
                    // The update page is added only when the translated text differs from the key
                    // in brackets.
                    if(!"OnboardNewAppDetails".Translate().Equals("[OnboardNewAppDetails]"))
                    {
                        pages.Add(new AppUpdatedPage());
                    }
                }
                // Runs once: copies sound, ad and login settings read through IPermissions into
                // Settings.Current. The flag is set before Settings.Current.Password is assigned
                // below, so the Password setter sees the conversion as done and removes any plain
                // copy from Preferences.
                if (ShouldShowOnce("LoginConverted"))
                {
                    var oldFBId = permissions.GetSettingsFacebookId();
                    var oldUsername = permissions.GetSettingsUsername();
                    var oldPassword = permissions.GetSettingsPassword();
                    var oldUseSound = permissions.GetSettingsUseSound();
                    var oldIsNoads = permissions.GetSettingsIsNoads();

                    // Applying settings ...
                    Settings.Current.UseSound = oldUseSound;
                    Settings.Current.IsDeviceNoAds = oldIsNoads;
                
                    // With a stored Facebook id a re-authentication page is queued and no username
                    // or password is copied.
                    if (oldFBId > 0) // facebook login is local !!!!!!!!!!!
                    {
                        Log.Current.WriteLine("Found an old FacebookId in settings - lets reauthenticate the login with Facebook!");
                        pages.Add(new FacebookReAuthPage());
                    }
                    else
                    {
                        Log.Current.WriteLine("Found old username/login in settings - lets use that for autologin!");
                        Log.Current.WriteLine("Preferences.Old.FacebookId : " + oldFBId);
                        Log.Current.WriteLine("Preferences.Old.Username : " + oldUsername);
                        // The password itself is not logged, only whether one exists.
                        Log.Current.WriteLine("Preferences.Old.Password : " + (string.IsNullOrEmpty(oldPassword) ? "" : "********"));
                        Log.Current.WriteLine("Preferences.Old.UseSound : " + oldUseSound);
                        Log.Current.WriteLine("Preferences.Old.IsNoads : " + oldIsNoads);
                        Settings.Current.Username = oldUsername;
                        Settings.Current.Password = oldPassword;
                        // I use sound will be set in the SplashPage anyway ...
                        if (Settings.Current.Username != "" && Settings.Current.Password != "") // Lets attempt autologin!
                        {
                            // Reached only when both copied values are non-empty.
                            Log.Current.WriteLine("Lets activate autologin for Provider Ixlevel!");
                            // Username and password is there - lets execute an autologin!
                            Settings.Current.Autologin = true;
                            Settings.Current.AutologinProvider = "Ixlevel";
                        }
                    }
                }

                if (pages.Count > 0)
                {
                    // Pushing a modal belongs on the UI thread; this call returns at once, so the
                    // return value below does not wait for the popup.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        var popupWizard = new PopupWizard(pages);
                        // When the wizard finishes, the modal it was pushed as is popped from the
                        // parent's navigation stack.
                        popupWizard.OnFinished += async () =>
                        {
                            await parent.Navigation.PopModalAsync();
                        };
                        // Tablets get a sheet-style modal, other devices a full-screen one.
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            parent.PushModalSheet(popupWizard);
                        }
                        else
                        {
                            parent.PushModalFull(popupWizard);
                        }
                    });
                }
            }                
            catch (System.Exception ex)
            {
                Log.Current.Exception(ex);
            }
            return pages.Count > 0;
        }

        /// <summary>
        /// Offers the push-notification request page when the permission is still Unknown, or the
        /// denied page when it is Denied, unless the NotificationDeniedByUser preference is set.
        /// Both permission statuses are awaited before the try block, so an error while reading
        /// them reaches the caller rather than the log. The camera status is only logged.
        /// </summary>
        public async Task<bool> PopupPushNotifications(ContentPage parent, bool forcePopup=false)
        {
            var pages = new List<Page>();
            var permissions = DependencyService.Get<IPermissions>();
            
            var statusPush = await permissions.GetPermissionPush();
            var statusCamera = await permissions.GetPermissionCamera();
            
            Log.Current.WriteLine("> statusPush : " + statusPush.ToString());
            Log.Current.WriteLine("> statusCamera : " + statusCamera.ToString());

            try
            {
                if (statusPush == PermissionStatus.Unknown && !Preferences.Get("NotificationDeniedByUser", false))
                {
                    Log.Current.WriteLine("> Adding: NotificationRequest()");
                    pages.Add(new NotificationRequest());
                }
                else if (statusPush == PermissionStatus.Denied  && !Preferences.Get("NotificationDeniedByUser", false))
                {
                    // Goes through Onboarding.Current rather than this instance, so the day stamp
                    // belongs to that instance; with 3 and 5 the page shows on the 5th, 10th and
                    // 15th day counted.
                    if (Onboarding.Current.ShouldShowByDay("NotificationDenied", 3, 5))
                    {
                        Log.Current.WriteLine("> Adding: NotificationDenied()");
                        pages.Add(new NotificationDenied());
                    }
                }

                if (pages.Count > 0)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        Log.Current.WriteLine("> Launching popup!");
                        var popupWizard = new PopupWizard(pages);
                        popupWizard.OnFinished += async () =>
                        {
                            await parent.Navigation.PopModalAsync();
                        };
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            parent.PushModalSheet(popupWizard);
                        } 
                        else
                        {
                            parent.PushModalFull(popupWizard);
                        }
                    });
                }
            } 
            catch (System.Exception ex)
            {
                Log.Current.Exception(ex);
            }
            // Reports whether a popup was queued, before it has appeared.
            return pages.Count > 0;
        }
    }
}
