using Xamarin.Forms;

namespace JalbeZo.Controls
{
    /// <summary>
    /// The grid that holds a page's entries. On a phone the platform lifts it above the on-screen
    /// keyboard; in shared code it is a plain grid.
    /// </summary>
    public class KeyboardView : Grid
    {
    }
}
