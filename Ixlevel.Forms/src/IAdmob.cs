/*
 * Declares ad setup, interstitial loading by unit id, and showing one on a page.
 */
using Xamarin.Forms;

namespace Ixlevel.Forms
{
    public interface IAdmob
    {
        bool Initialize();

        bool LoadInterstitial(string UnitId);

        bool ShowInterstitial(Page page);

    }
}
