/*
 * Wraps a difficulty copied from a source object and reports whether it is the one stored in the
 * GameNewDifficultyId setting. Its display name carries " (valgt)" when it is.
 */
using System;

namespace IxlevelShared
{
    public class bssDifficultySimpleUI : bssDifficultySimple
    {
        /// <summary>
        /// Copies every field the source exposes here, including the point range and question
        /// timeout, into this wrapper.
        /// </summary>
        public bssDifficultySimpleUI(bssDifficultySimple source)
        {
            this.DifficultyId = source.DifficultyId;
            this.DifficultyName = source.DifficultyName;
            this.LanguageId = source.LanguageId;
            this.IsVisible = source.IsVisible;
            this.PointsStart = source.PointsStart;
            this.PointsEnd = source.PointsEnd;
            this.QuestionTimeout = source.QuestionTimeout;
        }


        #region USER INTERFACE ONLY PROPERTIES.

        public string DifficultyNameAcc
        {
            get
            {
                return this.DifficultyName + (IsSelected ? " (valgt)" : "");
            }
        }


        public bool IsSelected
        {
            get
            {
                try
                {
                    if (this.DifficultyId == Ixlevel.Forms.Helpers.Settings.Current.GameNewDifficultyId)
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
