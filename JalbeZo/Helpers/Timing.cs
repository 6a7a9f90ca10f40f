using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace JalbeZo.Helpers
{
    /// <summary>
    /// Holds one lazily created TimingHelper shared by the whole app.
    /// </summary>
    public class Timing
    {
        public Timing() { }
        public static TimingHelper Current
        {
            get
            {
                var ret = TimingHelperImplementation.Value;
                if (ret == null)
                {
                    throw new Exception("Not implemented!");
                }
                return ret;
            }
        }

        private static TimingHelper CreateImplementation()
        {
            return new TimingHelper();
        }
        private static readonly Lazy<TimingHelper> TimingHelperImplementation = new Lazy<TimingHelper>(() => CreateImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);
    }

    /// <summary>
    /// Named stopwatches: Start begins one, Lapse logs the time so far, Stop logs the total and
    /// forgets it. Lapse and Stop of a name never started do nothing.
    /// </summary>
    public class TimingHelper
    {
        readonly Dictionary<string, Stopwatch> watches = new Dictionary<string, Stopwatch>();

        public void Start(string key)
        {
            lock (watches)
            {
                watches[key] = Stopwatch.StartNew();
            }
        }

        public void Lapse(string key, string lapse)
        {
            Stopwatch watch;
            lock (watches)
            {
                if (!watches.TryGetValue(key, out watch)) return;
            }
            Log.Current.WriteLine("Timing '" + key + "' lapse '" + lapse + "' : " + watch.ElapsedMilliseconds + " ms");
        }

        public void Stop(string key)
        {
            Stopwatch watch;
            lock (watches)
            {
                if (!watches.TryGetValue(key, out watch)) return;
                watches.Remove(key);
            }
            Log.Current.WriteLine("Timing '" + key + "' : " + watch.ElapsedMilliseconds + " ms");
        }
    }
}
