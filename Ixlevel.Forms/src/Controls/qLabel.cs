/*
 * Extends the Xamarin.Forms Label so that setting a localization key fills its text from the
 * current translation. A missing translation is still shown as returned, but the label gets a
 * background tint.
 */
using System;
using System.Linq;
using Ixlevel.Forms.Helpers;
using Xamarin.Forms;

namespace Ixlevel.Forms.Controls
{
    public class qLabel : Label
    {
        #region LocalizationId

        public static readonly BindableProperty LocalizationIdProperty =
                        BindableProperty.Create(nameof(LocalizationId), typeof(string), typeof(qLabel),
                            defaultValue: "", propertyChanged: LocalizationIdPropertyChanged);

        static void LocalizationIdPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            qLabel label = (qLabel)bindable;

            string loc = Translation.Current.GetTranslation((string)newValue);

            // A result equal to the key wrapped in brackets, such as "[Save]" for "Save", counts
            // as a missing translation.
            if (!loc.Equals("[" + newValue + "]"))
            {
                label.Text = loc;
                // The check ignores case, so "<BR>" also switches the label to HTML rendering.
                if (loc.ToLower().Contains("<br>"))
                {
                    label.TextType = Xamarin.Forms.TextType.Html;
                }
            }
            else
            {
                label.Text = loc;
                // A translucent yellow background marks untranslated keys on screen.
                label.BackgroundColor = Color.FromHex("#88ffff00");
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
