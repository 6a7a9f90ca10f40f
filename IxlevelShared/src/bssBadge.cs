namespace IxlevelShared
{
    /// <summary>
    /// iphone, sets badge number
    /// </summary>
    public class bssBadge
    {
        /// <summary>
        /// Count to set on the icon badge.
        /// </summary>
        public int BadgeNumber;
        public bssBadge() { }
        public bssBadge(int BadgeNumber)
        {
            this.BadgeNumber = BadgeNumber;
        }
    }
}
