// Stand-in for Xamarin.Essentials Preferences: values persist in preferences.json in FileSystem.AppDataDirectory.
using System;
using System.Globalization;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly KeyValueFile store = new KeyValueFile("preferences.json");

        public static bool ContainsKey(string key) => store.Get(key) != null;

        public static void Remove(string key) => store.Remove(key);

        public static void Clear() => store.Clear();

        public static string Get(string key, string defaultValue) => store.Get(key) ?? defaultValue;

        public static bool Get(string key, bool defaultValue)
        {
            string s = store.Get(key);
            return s == null ? defaultValue : bool.Parse(s);
        }

        public static int Get(string key, int defaultValue)
        {
            string s = store.Get(key);
            return s == null ? defaultValue : int.Parse(s, CultureInfo.InvariantCulture);
        }

        public static long Get(string key, long defaultValue)
        {
            string s = store.Get(key);
            return s == null ? defaultValue : long.Parse(s, CultureInfo.InvariantCulture);
        }

        public static DateTime Get(string key, DateTime defaultValue)
        {
            string s = store.Get(key);
            return s == null ? defaultValue : DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture));
        }

        public static void Set(string key, string value)
        {
            if (value == null)
                store.Remove(key);
            else
                store.Set(key, value);
        }

        public static void Set(string key, bool value) => store.Set(key, value.ToString());

        public static void Set(string key, int value) => store.Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, long value) => store.Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, DateTime value) => store.Set(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
    }
}
