using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxlevelShared;
using Newtonsoft.Json;

namespace Ixlevel.Forms.Helpers
{
    /// <summary>
    /// Lazily created process-wide TranslationHelper, built on first access to Current.
    /// </summary>
    public class Translation
    {
        public Translation()
        {
        }

        static readonly Lazy<TranslationHelper> TranslationHelperImplementation = new Lazy<TranslationHelper>(() => CreateImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        public static TranslationHelper Current
        {
            get
            {
                var ret = TranslationHelperImplementation.Value;
                if (ret == null)
                {
                    throw new Exception("Not implemented!");
                }
                return ret;
            }
        }

        static TranslationHelper CreateImplementation()
        {
            return new TranslationHelper();
        }
    }

    /// <summary>
    /// Texts come from the translations data file shipped in this assembly (AppTranslation rows).
    /// The language is the forced language code if one is set, else the app language.
    /// </summary>
    public class TranslationHelper
    {
        private Dictionary<string, AppTranslation> translations;

        public TranslationHelper()
        {
            using (var stream = typeof(TranslationHelper).Assembly.GetManifestResourceStream("Ixlevel.Forms.Translations.json"))
            using (var reader = new StreamReader(stream))
            {
                translations = JsonConvert.DeserializeObject<List<AppTranslation>>(reader.ReadToEnd()).ToDictionary(t => t.TranslationTag);
            }
        }

        public string LanguageCode
        {
            get
            {
                if (!Settings.Current.AppLanguageCodeForced.Equals(""))
                {
                    return Settings.Current.AppLanguageCodeForced;
                }
                switch (Settings.Current.AppLanguageId)
                {
                    case 1:
                        return "da";
                    case 3:
                        return "ru";
                    default:
                        return "en";
                }
            }
        }

        /// <summary>
        /// An empty code goes back to the app language.
        /// </summary>
        public void ForceLanguage(string code)
        {
            Settings.Current.AppLanguageCodeForced = code;
        }

        /// <summary>
        /// A key starting with "!" is literal text and comes back without the "!". A key with no
        /// row comes back as "[key]"; a row without the language falls back to English.
        /// </summary>
        public string GetTranslation(string key)
        {
            if (key.StartsWith("!"))
            {
                return key.Substring(1);
            }
            AppTranslation translation;
            if (!translations.TryGetValue(key, out translation))
            {
                return "[" + key + "]";
            }
            var item = translation.Translations.Find(t => t.LanguageCode.Equals(LanguageCode)) ?? translation.Translations.Find(t => t.LanguageCode.Equals("en"));
            if (item == null)
            {
                return "[" + key + "]";
            }
            return item.TranslatedText;
        }
    }
}
