/*
 * Wraps a category copied from a source object and adds display properties for the new-game setup
 * screen. The category counts as selected when its id appears in the comma-separated
 * GameNewCategoryIds setting. The displayed name gets " (valgt)" appended when selected. Both
 * selection properties re-read and re-parse the setting on every access.
 */
using System;
using System.Collections.Generic;

namespace IxlevelShared
{
    public class bssCategorySimpleUI : bssCategorySimple
    {
        /// <summary>
        /// Copies the id and both name fields from the source into this wrapper.
        /// </summary>
        public bssCategorySimpleUI(bssCategorySimple source)
        {
            this.CategoryId = source.CategoryId;
            this.CategoryName = source.CategoryName;
            this.CategoryNameReadable = source.CategoryNameReadable;
        }


        #region USER INTERFACE ONLY PROPERTIES.

        public string CategoryNameAcc
        {
            get
            {
                // Reads IsSelected, so building this text parses the setting each time.
                return this.CategoryName + (IsSelected ? " (valgt)" : "");
            }
        }

        public bool IsSelected
        {
            get
            {
                try
                {
                    // An id of -1 matches nothing, so both IsSelected and IsSelectedNot return
                    // false for it.
                    if (this.CategoryId == -1)
                        return false;
                    else
                    {
                        // For example, "3,,7" splits to "3", "", "7". The empty piece is skipped,
                        // giving the list {3, 7}, and a trailing comma is handled the same way.
                        string[] categoryIdTexts = Ixlevel.Forms.Helpers.Settings.Current.GameNewCategoryIds.Split(',');
                        List<int> categoryIds = new List<int>();
                        foreach (string s in categoryIdTexts)
                        {
                            if (!s.Equals(""))
                                categoryIds.Add(Int32.Parse(s));
                        }

                        if (categoryIds.Contains(this.CategoryId))
                            return true;
                        else
                            return false;
                    }

                }
                catch (Exception)
                {

                    // A non-numeric piece makes Int32.Parse throw, and any exception here,
                    // including one from reading the setting, gives false.
                    return false;
                }
            }
        }

        /// <summary>
        /// This is not the plain negation of IsSelected: for id -1, or when parsing fails, both
        /// properties return false.
        /// </summary>
        public bool IsSelectedNot
        {
            get
            {
                try
                {
                    if (this.CategoryId == -1)
                        return false;
                    else
                    {
                        string[] categoryIdTexts = Ixlevel.Forms.Helpers.Settings.Current.GameNewCategoryIds.Split(',');
                        List<int> categoryIds = new List<int>();
                        foreach (string s in categoryIdTexts)
                        {
                            if (!s.Equals(""))
                                categoryIds.Add(Int32.Parse(s));
                        }

                        if (!categoryIds.Contains(this.CategoryId))
                            return true;
                        else
                            return false;
                    }

                }
                catch (Exception)
                {

                    return false;
                }
            }
        }



        #endregion
    }
}
