namespace Ixlevel.Forms.Controls
{
    /// <summary>
    /// Predefined Avatar Sizes.
    /// </summary>
    public enum AvatarSizeEnum
    {
        /// <summary>
        /// Custom is value 0, so an unset size means Custom rather than a predefined one.
        /// </summary>
        Custom,
        AvatarSmall,
        Avatar,
        AvatarLarge,
        AvatarFull,
        AvartarChat
    }
}
