/*
 * Provides a content view that exposes a command and a string as bindable properties so a host
 * page can set them in XAML or by binding. Its tap handler forwards each tap to whatever command
 * is currently bound.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class qDemo : ContentView
    {
        /// <summary>
        /// The value lives in the bindable-property store rather than a field, so bindings and
        /// styles can set it.
        /// </summary>
        public Command Command2
        {
            get { return (Command) GetValue(Command2Property); }
            set { SetValue(Command2Property, value); }
        }

        /// <summary>
        /// Defaults to OneWay, so values flow from the binding source into the control and never
        /// back.
        /// </summary>
        public static readonly BindableProperty Command2Property = BindableProperty.Create(
            nameof(Command2),
            typeof(Command),
            typeof(qDemo),
            propertyChanged: Command2PropertyChanged,
            defaultBindingMode: BindingMode.OneWay);

        private static void Command2PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (qDemo) bindable;
        }




        public string Text2
        {
            get { return (string) GetValue(Text2Property); }
            set { SetValue(Text2Property, value); }
        }

        /// <summary>
        /// Registered like Command2, with the same OneWay default.
        /// </summary>
        public static readonly BindableProperty Text2Property = BindableProperty.Create(
            nameof(Text2),
            typeof(string),
            typeof(qDemo),
            propertyChanged: Text2PropertyChanged,
            defaultBindingMode: BindingMode.OneWay);

        private static void Text2PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (qDemo) bindable;
        }

        public ICommand CmdImageTapped { get; private set; }

        public qDemo()
        {
            InitializeComponent();

            CmdImageTapped = new Command(async (ctx) =>
            {
            });
        }


        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // If no command is bound, the tap does nothing; otherwise the command runs with a null
            // parameter, and CanExecute is not consulted here.
            Command2?.Execute(null);
            
        }

    }
}
