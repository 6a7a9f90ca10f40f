// Stand-in for Rg.Plugins.Popup: the animations a popup page names in XAML; they hold their settings and draw nothing.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
	public enum MoveAnimationOptions
	{
		Center,
		Bottom
	}

	public abstract class BaseAnimation
	{
		public uint DurationIn { get; set; }
		public uint DurationOut { get; set; }
		public Easing EasingIn { get; set; }
		public Easing EasingOut { get; set; }
		public bool HasBackgroundAnimation { get; set; }
	}

	public class ScaleAnimation : BaseAnimation
	{
		public double ScaleIn { get; set; }
		public double ScaleOut { get; set; }
	}

	public class MoveAnimation : BaseAnimation
	{
		public MoveAnimationOptions PositionIn { get; set; }
		public MoveAnimationOptions PositionOut { get; set; }
	}
}
