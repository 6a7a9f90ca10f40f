using System;
using Xamarin.Forms;

namespace Ixlevel.Forms.Controls
{
    /// <summary>
    /// A button in one of Apple's sign-in looks; a click also raises SignIn.
    /// </summary>
    public class AppleSignInButton : Button
    {
        public event EventHandler SignIn;

        public static readonly BindableProperty ButtonStyleProperty =
                        BindableProperty.Create(nameof(ButtonStyle), typeof(AppleSignInButtonStyle), typeof(AppleSignInButton),
                            defaultValue: AppleSignInButtonStyle.Black, propertyChanged: ButtonStylePropertyChanged);

        public AppleSignInButtonStyle ButtonStyle
        {
            get { return (AppleSignInButtonStyle)GetValue(ButtonStyleProperty); }
            set { SetValue(ButtonStyleProperty, value); }
        }

        public AppleSignInButton()
        {
            Clicked += (sender, e) => SignIn?.Invoke(this, e);
        }

        static void ButtonStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (AppleSignInButton)bindable;
            switch ((AppleSignInButtonStyle)newValue)
            {
                case AppleSignInButtonStyle.Black:
                    button.BackgroundColor = Color.Black;
                    button.TextColor = Color.White;
                    button.BorderWidth = 0;
                    break;
                case AppleSignInButtonStyle.White:
                    button.BackgroundColor = Color.White;
                    button.TextColor = Color.Black;
                    button.BorderWidth = 0;
                    break;
                case AppleSignInButtonStyle.WhiteOutline:
                    button.BackgroundColor = Color.White;
                    button.TextColor = Color.Black;
                    button.BorderColor = Color.Black;
                    button.BorderWidth = 1;
                    break;
            }
        }
    }
}
