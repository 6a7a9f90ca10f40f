// Stand-in for Rg.Plugins.Popup: the page that PopupNavigation shows over the app's pages.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
	public class PopupPage : ContentPage
	{
		public BaseAnimation Animation { get; set; }

		/// <summary>
		/// True lets taps on the dimmed area around the popup reach the page below it.
		/// </summary>
		public bool BackgroundInputTransparent { get; set; }

		protected virtual void OnAppearingAnimationBegin() { }
		protected virtual void OnAppearingAnimationEnd() { }
		protected virtual void OnDisappearingAnimationBegin() { }
		protected virtual void OnDisappearingAnimationEnd() { }
		protected virtual Task OnAppearingAnimationBeginAsync() { return Task.CompletedTask; }
		protected virtual Task OnAppearingAnimationEndAsync() { return Task.CompletedTask; }
		protected virtual Task OnDisappearingAnimationBeginAsync() { return Task.CompletedTask; }
		protected virtual Task OnDisappearingAnimationEndAsync() { return Task.CompletedTask; }

		/// <summary>
		/// Returning false leaves the back press to the caller, which then closes the popup.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			return false;
		}

		/// <summary>
		/// Returning true closes the popup after a tap on the dimmed area around it.
		/// </summary>
		protected virtual bool OnBackgroundClicked()
		{
			return true;
		}

		/// <summary>
		/// Called by whoever shows the popup when the dimmed area around it is tapped.
		/// </summary>
		public async Task SendBackgroundClick()
		{
			if (OnBackgroundClicked())
				await PopupNavigation.Instance.RemovePageAsync(this);
		}

		internal async Task AnimateAppearing()
		{
			OnAppearingAnimationBegin();
			await OnAppearingAnimationBeginAsync();
			OnAppearingAnimationEnd();
			await OnAppearingAnimationEndAsync();
		}

		internal async Task AnimateDisappearing()
		{
			OnDisappearingAnimationBegin();
			await OnDisappearingAnimationBeginAsync();
			OnDisappearingAnimationEnd();
			await OnDisappearingAnimationEndAsync();
		}
	}
}
