/*
 * Adds display-ready text to a leaderboard entry: its position with a trailing period, stamina
 * rounded to fewer decimals as it grows, and a translated games-played line. It also adds a
 * settable visibility flag for list use.
 */
using System;

namespace IxlevelShared
{
    public class bssLeaderboardItemUI : bssLeaderboardItem
    {

        #region USER INTERFACE ONLY PROPERTIES.
        public bool IsVisibleList { get; set; }

        public string PositionUI
        {
            get
            {
                // Position 3 becomes "3.".
                return Position.ToString() + ".";
            }
        }

        public string StaminaUI
        {
            get
            {
                // Under 1000 the value shows up to two decimal places, and under 10000 one decimal
                // place. From 10000 it rounds to a whole number, so 12345.6 shows as "12346".
                if (Stamina < 1000)
                {
                    return Stamina.ToString("####0.#0");
                }
                else if (Stamina < 10000)
                {
                    return Stamina.ToString("####0.0");
                }
                else
                {
                    return Stamina.ToString("####0");
                }
                
            }
        }

        public string PlayedUI
        {
            get
            {
                // The translated template's [number1] is replaced with games played and [number2]
                // with games won.
                return Ixlevel.Forms.Extensions.Extension.Translate("PageLeaderboardGamesPlayed").Replace("[number1]",this.Games.ToString()).Replace("[number2]",this.GamesWon.ToString());
            }
        }




        #endregion
    }
}
