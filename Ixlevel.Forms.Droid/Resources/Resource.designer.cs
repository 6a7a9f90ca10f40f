// Generated from Resources/ by aapt (R.java), the ids as the Android build numbers them; regenerate with the command in the README.
namespace Ixlevel.Forms.Droid
{
	public partial class Resource
	{
		public partial class Drawable
		{
			// aapt resource value: 0x7F020000
			public const int ach_plus = 2130837504;
			// aapt resource value: 0x7F020001
			public const int Facebook = 2130837505;
			// aapt resource value: 0x7F020002
			public const int Gift = 2130837506;
			// aapt resource value: 0x7F020003
			public const int icon = 2130837507;
			// aapt resource value: 0x7F020004
			public const int IxlevelLogo = 2130837508;
			// aapt resource value: 0x7F020005
			public const int Linen = 2130837509;
			// aapt resource value: 0x7F020006
			public const int Medal = 2130837510;
			// aapt resource value: 0x7F020007
			public const int Money = 2130837511;
			// aapt resource value: 0x7F020008
			public const int pencil = 2130837512;
			// aapt resource value: 0x7F020009
			public const int Plate = 2130837513;
			// aapt resource value: 0x7F02000A
			public const int plus = 2130837514;
			// aapt resource value: 0x7F02000B
			public const int ResultMedal = 2130837515;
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
