/*
 * Language entry: its id, display name and an IsVisible flag.
 */
namespace IxlevelShared
{
    public class bssLanguageSimple
    {
        public int LanguageId { get; set; }
        public string LanguageName { get; set; } = "";
        public bool IsVisible { get; set; }

        public bssLanguageSimple()
        {
        }
    }
}
