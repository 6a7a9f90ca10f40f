using System.Threading.Tasks;
using Ixlevel.Forms.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Ixlevel.Forms.Extensions
{
    public static class Extension
    {
        /// <summary>
        /// The text for a translation key (Translation.Current.GetTranslation).
        /// </summary>
        public static string Translate(this string key)
        {
            return Translation.Current.GetTranslation(key);
        }

        /// <summary>
        /// Pushes page as a modal sheet over parent (a form sheet on iOS).
        /// </summary>
        public static Task PushModalSheet(this Xamarin.Forms.Page parent, Xamarin.Forms.Page page)
        {
            page.On<iOS>().SetModalPresentationStyle(UIModalPresentationStyle.FormSheet);
            return parent.Navigation.PushModalAsync(page);
        }

        /// <summary>
        /// Pushes page as a modal covering the whole screen.
        /// </summary>
        public static Task PushModalFull(this Xamarin.Forms.Page parent, Xamarin.Forms.Page page)
        {
            page.On<iOS>().SetModalPresentationStyle(UIModalPresentationStyle.FullScreen);
            return parent.Navigation.PushModalAsync(page);
        }
    }
}
