using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JalbeZo.Bases
{
    /// <summary>
    /// Base of the view models: change notification, the busy, visible and initialised flags, the
    /// app-wide spinner, and the padding and cell widths the layouts bind to.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The page this view model serves, for view models that need it.
        /// </summary>
        public Page vmPage { get; set; }

        /// <summary>
        /// Set by commands while they run, so a second tap is turned away.
        /// </summary>
        public bool IsCommandBusy { get; set; }

        /// <summary>
        /// Set by BaseContentPage just before it runs OnInit on the first appearing.
        /// </summary>
        public bool IsInitialized { get; set; }

        /// <summary>
        /// True while the page is on screen.
        /// </summary>
        public bool IsVisible { get; set; }

        public Thickness PagePadding => new Thickness(10);

        /// <summary>
        /// The screen width less PagePadding, split in 2 to 5 equal cells. Example: 411 wide gives
        /// CellWidth3 = (411 - 20) / 3, rounded down = 130.
        /// </summary>
        public double CellWidth2 => GetCellWidth(2);
        public double CellWidth3 => GetCellWidth(3);
        public double CellWidth4 => GetCellWidth(4);
        public double CellWidth5 => GetCellWidth(5);

        double GetCellWidth(int cells)
        {
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            return Math.Floor((displayInfo.Width / displayInfo.Density - PagePadding.HorizontalThickness) / cells);
        }

        /// <summary>
        /// Raises PropertyChanged for each ';'-separated name; "" means every property.
        /// </summary>
        public void Propdate(string names)
        {
            foreach (var name in names.Split(';'))
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Same as Propdate; without an argument it names the calling property.
        /// </summary>
        public void PropUpdate([CallerMemberName] string names = "")
        {
            Propdate(names);
        }

        /// <summary>
        /// Runs once, on the first appearing of the page, after OnAppearing.
        /// </summary>
        public virtual Task OnInit(bool reload)
        {
            return Task.CompletedTask;
        }

        public virtual Task OnAppearing()
        {
            IsVisible = true;
            return Task.CompletedTask;
        }

        public virtual Task OnDisappearing()
        {
            IsVisible = false;
            return Task.CompletedTask;
        }

        static PopupSpinner spinner;
        static int spinnerShown;

        /// <summary>
        /// Shows the one spinner of the app with text (or changes its text when it is up). It goes
        /// away on UIHideSpinner or after timeoutSeconds, whichever comes first; the timeout of an
        /// earlier call does not hide a later one.
        /// </summary>
        public Task UIShowSpinner(string text, int timeoutSeconds = 30)
        {
            var done = new TaskCompletionSource<bool>();
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                var shown = ++spinnerShown;
                Device.StartTimer(TimeSpan.FromSeconds(timeoutSeconds), () =>
                {
                    if (shown == spinnerShown)
                        UIHideSpinner();
                    return false;
                });
                if (spinner != null)
                {
                    spinner.Text = text;
                }
                else
                {
                    spinner = new PopupSpinner { Text = text };
                    await PopupNavigation.Instance.PushAsync(spinner);
                }
                done.SetResult(true);
            });
            return done.Task;
        }

        public Task UIHideSpinner()
        {
            var done = new TaskCompletionSource<bool>();
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                var page = spinner;
                spinner = null;
                if (page != null)
                    await PopupNavigation.Instance.RemovePageAsync(page);
                done.SetResult(true);
            });
            return done.Task;
        }
    }
}
