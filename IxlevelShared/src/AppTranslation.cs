/*
 * Groups the texts for one translation tag, one item per language code; the list starts empty.
 */
using System.Collections.Generic;

namespace IxlevelShared
{
    public class AppTranslation
    {
        public string TranslationTag { get; set; } = "";

        public List<TranslationItem> Translations { get; set; } = new List<TranslationItem>();

    }
}
