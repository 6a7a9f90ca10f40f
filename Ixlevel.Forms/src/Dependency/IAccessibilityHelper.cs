/*
 * Declares a platform check returning whether VoiceOver is active, as a bool.
 */
namespace Ixlevel.Forms.Dependency
{
    public interface IAccessibilityHelper
    {
        bool IsVoiceOver();
    }
}
