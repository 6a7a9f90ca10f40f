/*
 * Declares a platform service with one call that hides the on-screen keyboard.
 */
namespace Ixlevel.Forms.Dependency
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}
