/*
 * Drives a XAML-compiled header bar with a centred title, an optional logo, left and right icon
 * buttons, a debug button, debug column markers and a count badge. Each of the ten bindable
 * properties is registered through one helper whose change callback calls Update. Update then
 * pushes every property value onto the named XAML elements at once. The constructor builds the
 * element tree first and then calls Update, so the defaults show before any binding changes a
 * value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalbeZo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Title
    {
        #region Bindable Properties

        /// <summary>
        /// Text properties default to an empty string, so Update's IsNullOrEmpty checks keep the
        /// icon buttons hidden until a text is set.
        /// </summary>
        public static readonly BindableProperty TitleTextProperty = Create(nameof(TitleText), typeof(string), "");
        public static readonly BindableProperty ButtonLeftTextProperty = Create(nameof(ButtonLeftText), typeof(string), "");
        /// <summary>
        /// Accessibility names default to null, and Update passes them unchanged to
        /// AutomationProperties.SetName.
        /// </summary>
        public static readonly BindableProperty ButtonLeftTextAccessabilityProperty = Create(nameof(ButtonLeftTextAccessability), typeof(string), null);
        public static readonly BindableProperty ButtonRightTextProperty = Create(nameof(ButtonRightText), typeof(string), "");
        public static readonly BindableProperty ButtonRightTextAccessabilityProperty = Create(nameof(ButtonRightTextAccessability), typeof(string), null);
        public static readonly BindableProperty HasBackButtonProperty = Create(nameof(HasBackButton), typeof(bool), false);
        public static readonly BindableProperty ShowAppLogoProperty = Create(nameof(ShowAppLogo), typeof(bool), false);
        public static readonly BindableProperty IsDebugButtonVisibleProperty = Create(nameof(IsDebugButtonVisible), typeof(bool), false);
        public static readonly BindableProperty DebugControlProperty = Create(nameof(DebugControl), typeof(bool), false);
        /// <summary>
        /// The default of 0 keeps the badge hidden until a positive count is set.
        /// </summary>
        public static readonly BindableProperty BadgeCountProperty = Create(nameof(BadgeCount), typeof(int), 0);

        /// <summary>
        /// The text in the middle.
        /// </summary>
        public string TitleText { get { return (string)GetValue(TitleTextProperty); } set { SetValue(TitleTextProperty, value); } }
        /// <summary>
        /// Icon text of the left button (CmdLeft); empty hides it, and so does HasBackButton,
        /// because the navigation bar then shows its own back arrow there.
        /// </summary>
        public string ButtonLeftText { get { return (string)GetValue(ButtonLeftTextProperty); } set { SetValue(ButtonLeftTextProperty, value); } }
        public string ButtonLeftTextAccessability { get { return (string)GetValue(ButtonLeftTextAccessabilityProperty); } set { SetValue(ButtonLeftTextAccessabilityProperty, value); } }
        /// <summary>
        /// Icon text of the right button (CmdRight); empty hides it.
        /// </summary>
        public string ButtonRightText { get { return (string)GetValue(ButtonRightTextProperty); } set { SetValue(ButtonRightTextProperty, value); } }
        public string ButtonRightTextAccessability { get { return (string)GetValue(ButtonRightTextAccessabilityProperty); } set { SetValue(ButtonRightTextAccessabilityProperty, value); } }
        /// <summary>
        /// When true, Update hides the left icon button even if ButtonLeftText is set.
        /// </summary>
        public bool HasBackButton { get { return (bool)GetValue(HasBackButtonProperty); } set { SetValue(HasBackButtonProperty, value); } }
        /// <summary>
        /// Shows the app logo above the title text.
        /// </summary>
        public bool ShowAppLogo { get { return (bool)GetValue(ShowAppLogoProperty); } set { SetValue(ShowAppLogoProperty, value); } }
        /// <summary>
        /// Shows the debug button (CmdDebug).
        /// </summary>
        public bool IsDebugButtonVisible { get { return (bool)GetValue(IsDebugButtonVisibleProperty); } set { SetValue(IsDebugButtonVisibleProperty, value); } }
        /// <summary>
        /// Shows the coloured boxes that mark the three columns.
        /// </summary>
        public bool DebugControl { get { return (bool)GetValue(DebugControlProperty); } set { SetValue(DebugControlProperty, value); } }
        /// <summary>
        /// A count shown beside the right-hand buttons; 0 hides it.
        /// </summary>
        public int BadgeCount { get { return (int)GetValue(BadgeCountProperty); } set { SetValue(BadgeCountProperty, value); } }

        /// <summary>
        /// Registers the property with Title as its declaring type. Every property shares one
        /// callback that reruns the whole Update, so a new property added here also needs its own
        /// line in Update, or changes to it will have no effect.
        /// </summary>
        static BindableProperty Create(string name, System.Type type, object defaultValue)
        {
            // The cast to Title holds because these properties are registered only on Title.
            return BindableProperty.Create(name, type, typeof(Title), defaultValue, propertyChanged: (b, o, n) => ((Title)b).Update());
        }

        #endregion Bindable Properties

        #region Constructor og Destructor

        #region Constructor

        public Title()
        {
            // Must run before Update, because it creates the element fields that Update writes to.
            InitializeComponent();
            // Needed because the change callback does not fire for properties that keep their
            // default values, so those defaults would otherwise never reach the elements.
            Update();
        }

        #endregion Constructor

        #endregion Constructor og Destructor

        void Update()
        {
            lblTitle.Text = TitleText;
            imgLogo.IsVisible = ShowAppLogo;
            btnLeftIcon.Text = ButtonLeftText;
            // Both conditions must hold. For example, a non-empty ButtonLeftText with
            // HasBackButton true still leaves the button hidden.
            btnLeftIcon.IsVisible = !HasBackButton && !string.IsNullOrEmpty(ButtonLeftText);
            AutomationProperties.SetName(btnLeftIcon, ButtonLeftTextAccessability);
            btnRightIcon.Text = ButtonRightText;
            btnRightIcon.IsVisible = !string.IsNullOrEmpty(ButtonRightText);
            AutomationProperties.SetName(btnRightIcon, ButtonRightTextAccessability);
            btnDebugIcon.IsVisible = IsDebugButtonVisible;
            DebugLeft.IsVisible = DebugControl;
            DebugMiddle.IsVisible = DebugControl;
            DebugRight.IsVisible = DebugControl;
            // The text is set even while the badge is hidden. A count of -1 gives the text "-1",
            // but the check below keeps the badge hidden, since only values above 0 show it.
            lblBadge.Text = BadgeCount.ToString();
            lblBadge.IsVisible = BadgeCount > 0;
        }
    }
}
