using System;
using JalbeZo.Helpers;

namespace Ixlevel.Forms.Helpers
{
    /// <summary>
    /// Where the app is in its life cycle.
    /// </summary>
    public enum AppStates
    {
        Started,
        Backgroung,
        Active
    }

    /// <summary>
    /// The app's life-cycle state; pages hook OnSleep/OnResume, which App raises.
    /// </summary>
    public class AppState
    {
        static readonly Lazy<AppState> AppStateImplementation = new Lazy<AppState>(() => new AppState(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        public static AppState Current
        {
            get
            {
                return AppStateImplementation.Value;
            }
        }

        public Action OnSleep;
        public Action OnResume;

        public AppStates State { get; private set; }

        public void SetState(AppStates state)
        {
            Log.Current.WriteLine("AppState: " + State + " -> " + state);
            State = state;
        }
    }
}
