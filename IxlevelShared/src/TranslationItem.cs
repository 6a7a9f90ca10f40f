/*
 * Pairs a language code with its translated text; both start as empty strings.
 */
namespace IxlevelShared
{
    public class TranslationItem
    {
        public string LanguageCode { get; set; } = "";

        public string TranslatedText { get; set; } = "";
    }
}
