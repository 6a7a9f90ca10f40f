namespace Ixlevel.Forms.Ad
{
    /// <summary>
    /// Native Template sizes
    /// </summary>
    public enum AdMobNativeTemplates
    {
        /// <summary>
        /// Medium is value 0, so an unset template defaults to it.
        /// </summary>
        Medium,
        Small
    }
}
