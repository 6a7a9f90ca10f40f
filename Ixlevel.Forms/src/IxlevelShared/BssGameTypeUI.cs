/*
 * Wraps a game type copied from a source object and gives it a translated display name. The type
 * counts as selected when its id equals the GameNewGameTypeId setting. NameAcc adds " (valgt)" to
 * the translated name in that case.
 */
using System;

namespace IxlevelShared
{
    public class bssGameTypeUI : bssGameType
    {
        /// <summary>
        /// Copies description, ids, name and screenshot from the source.
        /// </summary>
        public bssGameTypeUI(bssGameType source)
        {
            this.Description = source.Description;
            this.GameTypeId = source.GameTypeId;
            this.LanguageId = source.LanguageId;            
            this.Name = source.Name;
            this.Screenshot = source.Screenshot;
        }


        #region USER INTERFACE ONLY PROPERTIES.

        /// <summary>
        /// NameUI's text, marked when selected.
        /// </summary>
        public string NameAcc
        {
            get
            {
                return Ixlevel.Forms.Extensions.Extension.Translate("GameType" + this.Name) + (IsSelected ? " (valgt)" : "");
            }
        }

        public string NameUI
        {
            get
            {
                // The translation key is "GameType" joined to the raw Name, so a Name of "Duel"
                // looks up "GameTypeDuel".
                return Ixlevel.Forms.Extensions.Extension.Translate("GameType" + this.Name);
            }
        }

        public bool IsSelected
        {
            get
            {
                try
                {
                    if (this.GameTypeId == Ixlevel.Forms.Helpers.Settings.Current.GameNewGameTypeId)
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
