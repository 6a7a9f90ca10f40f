// Generated from Resources/ by aapt (R.java), the ids as the Android build numbers them; regenerate with the command in the README.
namespace Ixlevel.Forms.Droid
{
	public partial class Resource
	{
		public partial class Drawable
		{
			// aapt resource value: 0x7F020000
			public const int icon = 2130837504;
		}
		public partial class Id
		{
			// aapt resource value: 0x7F050000
			public const int sliding_tabs = 2131034112;
			// aapt resource value: 0x7F050001
			public const int toolbar = 2131034113;
		}
		public partial class Layout
		{
			// aapt resource value: 0x7F030000
			public const int Tabbar = 2130903040;
			// aapt resource value: 0x7F030001
			public const int Toolbar = 2130903041;
		}
		public partial class Style
		{
			// aapt resource value: 0x7F040000
			public const int MainTheme = 2130968576;
		}
	}
}
