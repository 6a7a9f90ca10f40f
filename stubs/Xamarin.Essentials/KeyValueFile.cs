// Stand-in for Xamarin.Essentials' platform storage: string values kept in a JSON file in FileSystem.AppDataDirectory.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    internal class KeyValueFile
    {
        readonly string fileName;
        string loadedPath;
        Dictionary<string, string> values;

        public KeyValueFile(string fileName)
        {
            this.fileName = fileName;
        }

        // Reloads when IXLEVEL_DATA_DIR points somewhere else; call under lock(this).
        public Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(FileSystem.AppDataDirectory, fileName);
                if (path != loadedPath)
                {
                    values = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                    loadedPath = path;
                }
                return values;
            }
        }

        public void Save()
        {
            File.WriteAllText(loadedPath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        public string Get(string key)
        {
            lock (this)
                return Values.TryGetValue(key, out string value) ? value : null;
        }

        public void Set(string key, string value)
        {
            lock (this)
            {
                Values[key] = value;
                Save();
            }
        }

        public bool Remove(string key)
        {
            lock (this)
            {
                bool removed = Values.Remove(key);
                Save();
                return removed;
            }
        }

        public void Clear()
        {
            lock (this)
            {
                Values.Clear();
                Save();
            }
        }
    }
}
