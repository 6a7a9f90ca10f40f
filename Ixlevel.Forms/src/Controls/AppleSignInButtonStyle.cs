/*
 * Colour choices for an Apple sign-in button: black, white or white outline.
 */
using Xamarin.Forms;

namespace Ixlevel.Forms.Controls
{
    public enum AppleSignInButtonStyle
    {
        Black,
        White,
        WhiteOutline
    }
}
