using System.Collections.Generic;
using System.Threading.Tasks;
using JalbeZo.Helpers;
using Plugin.SimpleAudioPlayer;

namespace Ixlevel.Forms.Helpers
{
    /// <summary>
    /// One player per sound file; the sounds ship in this assembly as embedded resources named
    /// "Ixlevel.Forms.Sounds." plus the file name.
    /// </summary>
    public class SoundHelper
    {
        public string[] SoundFiles = new string[] { "correct_sound.mp3", "incorrect_sound.mp3" };
        private Dictionary<string, ISimpleAudioPlayer> players = new Dictionary<string, ISimpleAudioPlayer>();

        public bool IsPreloaded { get; private set; }

        public SoundHelper()
        {
        }

        /// <summary>
        /// Loads every sound file into its own player off the UI thread.
        /// </summary>
        public async Task InitAsync()
        {
            await Task.Run(() =>
            {
                foreach (var file in SoundFiles)
                {
                    Load(file);
                }
            });
            IsPreloaded = true;
            Log.Current.WriteLine("Sounds preloaded: " + SoundFiles.Length);
        }

        /// <summary>
        /// Plays a sound file, loading it first if InitAsync has not.
        /// </summary>
        public void PlaySound(string file)
        {
            ISimpleAudioPlayer player;
            lock (players)
            {
                players.TryGetValue(file, out player);
            }
            if (player == null)
            {
                player = Load(file);
            }
            player.Play();
        }

        private ISimpleAudioPlayer Load(string file)
        {
            var player = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            using (var stream = typeof(SoundHelper).Assembly.GetManifestResourceStream("Ixlevel.Forms.Sounds." + file))
            {
                player.Load(stream);
            }
            lock (players)
            {
                players[file] = player;
            }
            return player;
        }
    }
}
