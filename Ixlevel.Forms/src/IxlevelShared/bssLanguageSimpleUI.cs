/*
 * Wraps a language copied from a source object and reports whether it is the one stored in the
 * GameNewLanguageId setting. Its display name carries " (valgt)" when it is.
 */
using System;

namespace IxlevelShared
{
    public class bssLanguageSimpleUI : bssLanguageSimple
    {
        public bssLanguageSimpleUI(bssLanguageSimple source)
        {
            this.LanguageId = source.LanguageId;
            this.LanguageName = source.LanguageName;
            this.IsVisible = source.IsVisible;
        }


        #region USER INTERFACE ONLY PROPERTIES.

        public string LanguageNameAcc
        {
            get
            {
                return this.LanguageName + (IsSelected ? " (valgt)" : "");
            }
        }
               

        public bool IsSelected
        {
            get
            {
                try
                {
                    // Compares against the setting on every read, so the result follows changes to
                    // the setting.
                    if (this.LanguageId == Ixlevel.Forms.Helpers.Settings.Current.GameNewLanguageId)
                        return true;
                    else
                        return false;
                }
                catch (Exception)
                {

                    // Any failure while reading the setting counts as not selected.
                    return false;
                }
            }
        }
        #endregion
    }
}
