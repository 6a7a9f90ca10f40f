using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Extensions
{
    /// <summary>
    /// {on:DeviceStyle Key=Button}: the app's style with that key.
    /// </summary>
    [ContentProperty(nameof(Key))]
    public class DeviceStyle : IMarkupExtension<Style>
    {
        public string Key { get; set; }

        public Style ProvideValue(IServiceProvider serviceProvider)
        {
            return (Style)Application.Current.Resources[Key];
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
