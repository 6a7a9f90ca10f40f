// Stand-in for Rg.Plugins.Popup: the start-up call the Android activity makes.
namespace Rg.Plugins.Popup
{
	public static class Popup
	{
		/// <summary>
		/// The popups need nothing from the activity here; the call is kept so the start code runs as written.
		/// </summary>
		public static void Init(object activity)
		{
		}
	}
}
