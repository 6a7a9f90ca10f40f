// Stand-in for Rg.Plugins.Popup: the stack of popups shown over the app's pages, the last pushed on top.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
	public interface IPopupNavigation
	{
		IReadOnlyList<PopupPage> PopupStack { get; }
		Task PushAsync(PopupPage page, bool animate = true);
		Task PopAsync(bool animate = true);
		Task PopAllAsync(bool animate = true);
		Task RemovePageAsync(PopupPage page, bool animate = true);
	}

	public static class PopupNavigation
	{
		public static IPopupNavigation Instance { get; } = new PopupNavigationImplementation();
	}

	class PopupNavigationImplementation : IPopupNavigation
	{
		readonly List<PopupPage> stack = new List<PopupPage>();

		/// <summary>
		/// A copy, bottom first, so a reader on another thread never sees the stack change under it.
		/// </summary>
		public IReadOnlyList<PopupPage> PopupStack
		{
			get { lock (stack) return stack.ToArray(); }
		}

		/// <summary>
		/// The application becomes the popup's parent, so app-wide and dynamic resources resolve in it.
		/// </summary>
		public async Task PushAsync(PopupPage page, bool animate = true)
		{
			page.Parent = Application.Current;
			lock (stack) stack.Add(page);
			page.SendAppearing();
			if (animate)
				await page.AnimateAppearing();
		}

		public Task PopAsync(bool animate = true)
		{
			PopupPage top = null;
			lock (stack)
			{
				if (stack.Count > 0)
					top = stack[stack.Count - 1];
			}
			return top == null ? Task.CompletedTask : RemovePageAsync(top, animate);
		}

		public async Task PopAllAsync(bool animate = true)
		{
			foreach (var page in PopupStack)
				await RemovePageAsync(page, animate);
		}

		/// <summary>
		/// A page that is not on the stack, or was removed already, is left alone.
		/// </summary>
		public async Task RemovePageAsync(PopupPage page, bool animate = true)
		{
			lock (stack)
			{
				if (!stack.Remove(page))
					return;
			}
			if (animate)
				await page.AnimateDisappearing();
			page.SendDisappearing();
			page.Parent = null;
		}
	}
}
