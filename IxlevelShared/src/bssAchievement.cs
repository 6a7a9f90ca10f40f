/*
 * Holds one achievement entry as a plain data object: every value is a settable property, and the
 * full constructor copies its ten arguments one-to-one into them in declaration order. The string
 * properties start as empty strings, so an instance made with the parameterless constructor has no
 * null text until a caller assigns null.
 */
using System;

namespace IxlevelShared
{
    public class bssAchievement
    {
        public int LanguageId { get; set; }
        public long AchievementId { get; set; }
        public int AchievementGroup { get; set; }
        public String Title { get; set; } = "";
        public String Description { get; set; } = "";
        public String ImagePath { get; set; } = "";
        public String ImageUrl { get; set; } = "";
        public int Number { get; set; }
        public int SortWeight { get; set; }
        public DateTime Created { get; set; }

        /// <summary>
        /// Leaves the numeric values at zero and Created at DateTime.MinValue.
        /// </summary>
        public bssAchievement()
        {

        }

        public bssAchievement(int LanguageId, long AchievementId, int AchievementGroup, string Title, string Description,
                              string ImagePath, string ImageUrl, int Number, int SortWeight, DateTime Created)
        {
            this.LanguageId = LanguageId;
            this.AchievementId = AchievementId;
            this.AchievementGroup = AchievementGroup;
            this.Title = Title;
            this.Description = Description;
            this.ImagePath = ImagePath;
            this.ImageUrl = ImageUrl;
            this.Number = Number;
            this.SortWeight = SortWeight;
            this.Created = Created;
        }
    }
}
