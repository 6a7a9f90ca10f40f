using System;
using Ixlevel.Forms.Helpers;
using Xamarin.Forms;

namespace Ixlevel.Forms.Controls
{
    public class qButton : Button
    {
        #region LocalizationId

        public static readonly BindableProperty LocalizationIdProperty =
                        BindableProperty.Create(nameof(LocalizationId), typeof(string), typeof(qButton),
                            defaultValue: "", propertyChanged: LocalizationIdPropertyChanged);

        static void LocalizationIdPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            qButton button = (qButton)bindable;

            string loc = Translation.Current.GetTranslation((string)newValue);

            button.Text = loc;
            // A missing translation comes back as the key in square brackets; it is shown
            // highlighted, as qLabel does.
            if (loc.Equals("[" + newValue + "]"))
            {
                button.BackgroundColor = Color.FromHex("#88ffff00");
            }
        }

        public string LocalizationId
        {
            get { return (string)GetValue(LocalizationIdProperty); }
            set { SetValue(LocalizationIdProperty, value); }
        }
        #endregion
    }
}
