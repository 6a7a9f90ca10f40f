/*
 * Describes one app language: a numeric id, display name, language code and a visibility flag.
 */
namespace IxlevelShared
{
    public class AppLanguage
    {
        public int LanguageId { get; set; }

        public string LanguageName { get; set; } = "";

        public string LanguageCode { get; set; } = "";

        public bool IsVisible { get; set; }
    }
}
