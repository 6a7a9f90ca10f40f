// Stand-in for the phone's screen and touch: starts the app from its launcher activity, prints the shown pages as text and runs typed commands on them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace DeviceStandIn
{
	/// <summary>
	/// Drives the app the way a person at a phone would: Start launches the launcher activity on a
	/// MainLoop thread, and Execute runs one typed command there through Run, answering with
	/// Settle's text from Render. Render and Find rebuild the screen from Layers and Items on every
	/// call, so a command acts on the pages as they are shown at that moment. After each piece of
	/// main-thread work, TrackShownPage sends the Appearing and Disappearing that a renderer sends
	/// when the front page changes.
	/// </summary>
	public static class TextScreen
	{
		static MainLoop loop;
		static Uri signInRedirect;
		static List<Page> shown = new List<Page>();
		static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

		/// <summary>
		/// Starts the main thread and launches the app's MainLauncher activity (from Ixlevel.Forms.Droid unless given); once a process.
		/// </summary>
		public static void Start(Assembly app = null)
		{
			if (loop != null)
				return;
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("IXLEVEL_DATA_DIR")))
				Environment.SetEnvironmentVariable("IXLEVEL_DATA_DIR", Path.Combine(Path.GetTempPath(), "ixlevel-device"));
			app = app ?? Assembly.Load("Ixlevel.Forms.Droid");
			var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			loop = new MainLoop { AfterEach = TrackShownPage };
			WebAuthenticator.OpenSignInPage = OpenSignIn;
			loop.Send(_ =>
			{
				DeviceSettings.Apply();
				Android.App.Application.Context.StartActivity(new Intent(Android.App.Application.Context, launcher));
			}, null);
			loop.WaitIdle();
		}

		/// <summary>
		/// The sign-in page redirects to the URL the person gave (signin), which Android hands to the activity taking its scheme; with none, it is closed.
		/// </summary>
		static bool OpenSignIn(Uri page)
		{
			var redirect = signInRedirect;
			signInRedirect = null;
			// The activity is picked by its IntentFilter's DataScheme alone, whereas Android also
			// matches a filter's actions, categories and any host or path it names.
			var activity = redirect == null ? null : ActivityStack.Top.GetType().Assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.DataScheme == redirect.Scheme));
			if (activity != null)
				Android.App.Application.Context.StartActivity(new Intent(Android.App.Application.Context, activity) { Data = AnswerFor(page, redirect) });
			return activity != null;
		}

		/// <summary>
		/// Like the sign-in service, the redirect hands back the request's state and, where the request names a nonce and the given
		/// redirect has no id_token, an unsigned id_token (header.payload. in base64url) whose claims carry that nonce.
		/// </summary>
		static Uri AnswerFor(Uri page, Uri redirect)
		{
			var request = System.Web.HttpUtility.ParseQueryString(page.Query);
			var pairs = new List<string>();
			if (request["state"] != null)
				pairs.Add("state=" + Uri.EscapeDataString(request["state"]));
			if (request["nonce"] != null && !redirect.OriginalString.Contains("id_token="))
				pairs.Add("id_token=" + Base64Url("{\"alg\":\"none\"}") + "." + Base64Url(System.Text.Json.JsonSerializer.Serialize(new { nonce = request["nonce"] })) + ".");
			if (pairs.Count == 0)
				return redirect;
			return new Uri(redirect.OriginalString + (redirect.OriginalString.Contains('#') ? "&" : "#") + string.Join("&", pairs));
		}

		static string Base64Url(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

		/// <summary>
		/// Runs one command (see Help) and returns the screen after it.
		/// </summary>
		public static string Execute(string command)
		{
			command = command.Trim();
			string verb = command.Split(' ')[0].ToLowerInvariant();
			string arg = command.Substring(verb.Length).Trim();
			try
			{
				if (verb == "wait")
				{
					Thread.Sleep(TimeSpan.FromSeconds(arg == "" ? 1 : double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)));
				}
				else if (verb == "reader")
				{
					((Android.Views.Accessibility.AccessibilityManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.AccessibilityService)).IsTouchExplorationEnabled = arg == "on";
				}
				else if (verb == "net")
				{
					Connectivity.SetNetworkAccess(arg == "off" ? NetworkAccess.None : NetworkAccess.Internet);
				}
				else if (verb != "" && verb != "screen")
				{
					string error = loop.Invoke(() => Run(verb, arg));
					if (error != null)
						Console.Error.WriteLine("! " + error);
				}
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("! " + command + ": " + ex);
			}
			return Settle();
		}

		/// <summary>
		/// The screen once the app is idle; a page that polls (a popup waiting for its answer) never is, so then the screen once it stops changing.
		/// </summary>
		static string Settle()
		{
			if (loop.WaitIdle(300, 1000))
				return Render();
			string last = Render();
			var stable = System.Diagnostics.Stopwatch.StartNew();
			var total = System.Diagnostics.Stopwatch.StartNew();
			while (total.ElapsedMilliseconds < 4000)
			{
				if (loop.WaitIdle(300, 250))
					return Render();
				string now = Render();
				if (now != last)
				{
					last = now;
					stable.Restart();
				}
				else if (stable.ElapsedMilliseconds >= 500)
					return now;
			}
			return Render();
		}

		public const string Help = "tap <text>[#n] | type <entry>=<text> | enter <entry> | toggle <switch> | context <row>=<action> | refresh | back | wait [seconds] | net off|on | reader on|off | push gid=<n> [rd=c] | push token | signin <redirect> | sleep | resume | screen | quit";

		/// <summary>
		/// The shown page, then modal pages over it, then popups over both; each layer lists its visible labels, entries, buttons, switches and list rows in tree order, and the images one can tap.
		/// </summary>
		public static string Render() => loop.Invoke(() =>
		{
			var text = new StringBuilder();
			foreach (var (kind, page, _) in Layers())
			{
				text.AppendLine("== " + kind + ": " + (Clean(page.Title) == "" ? page.GetType().Name : Clean(page.Title) + " (" + page.GetType().Name + ")"));
				foreach (var item in Items(page).Where(i => i.Row == null || i.Kind == "row"))
					text.AppendLine(item.Line);
			}
			foreach (var alert in Xamarin.Forms.Forms.Alerts)
			{
				text.AppendLine("== alert: " + Clean(alert.Title));
				text.AppendLine("label: " + Clean(alert.Message));
				foreach (string button in new[] { alert.Accept, alert.Cancel }.Where(b => b != null))
					text.AppendLine("button: " + Clean(button));
			}
			text.AppendLine("----");
			return text.ToString();
		});

		static string Run(string verb, string arg)
		{
			string target = arg, value = null;
			int eq = arg.IndexOf('=');
			if (eq >= 0 && verb != "tap" && verb != "push")
			{
				target = arg.Substring(0, eq).Trim();
				value = arg.Substring(eq + 1);
			}
			switch (verb)
			{
				case "tap":
					var alert = Xamarin.Forms.Forms.Alerts.LastOrDefault();
					if (alert != null)
					{
						if (arg != alert.Accept && arg != alert.Cancel)
							return "the alert '" + alert.Title + "' waits for its answer";
						Xamarin.Forms.Forms.Alerts.Remove(alert);
						alert.SetResult(arg == alert.Accept);
						return null;
					}
					var tap = Find(arg, i => i.Tap != null);
					if (tap == null)
						return "nothing to tap with the text '" + arg + "'";
					tap.Tap();
					return null;
				case "type":
				case "enter":
					var field = Find(target, i => i.Kind == "entry");
					if (field == null)
						return "no entry '" + target + "'";
					if (verb == "type")
						field.Element.SetValue(InputView.TextProperty, value ?? "");
					else if (field.Element is Entry entry)
						entry.SendCompleted();
					else if (field.Element is SearchBar search)
						((ISearchBarController)search).OnSearchButtonPressed();
					else if (field.Element is Editor editor)
						editor.SendCompleted();
					return null;
				case "toggle":
					var toggle = Find(target, i => i.Kind == "switch");
					if (toggle == null)
						return "no switch '" + target + "'";
					if (toggle.Element is Switch sw)
						sw.IsToggled = !sw.IsToggled;
					else if (toggle.Element is SwitchCell cell)
						cell.On = !cell.On;
					return null;
				case "context":
					var row = Find(target, i => i.Kind == "row" && i.Element is Cell);
					var action = ((Cell)row?.Element)?.ContextActions.FirstOrDefault(m => Contains(m.Text, value ?? ""));
					if (action == null)
						return "no row '" + target + "' with the action '" + value + "'";
					((IMenuItemController)action).Activate();
					return null;
				case "refresh":
					var list = Lists(Layers().Last().page).FirstOrDefault(l => l.IsPullToRefreshEnabled);
					if (list == null)
						return "refresh: no list to pull";
					list.BeginRefresh();
					return null;
				case "back":
					var (_, _, root) = Layers().Last();
					if (root is PopupPage popup)
					{
						if (!popup.SendBackButtonPressed())
							PopupNavigation.Instance.RemovePageAsync(popup);
					}
					else if (!root.SendBackButtonPressed())
						return "back: nothing to go back to";
					return null;
				case "push":
					if (arg == "token")
					{
						Firebase.Iid.FirebaseInstanceId.Instance.RefreshToken();
						return null;
					}
					var intent = new Intent(Android.App.Application.Context, ActivityStack.Top.GetType());
					foreach (var pair in arg.Split(' ', StringSplitOptions.RemoveEmptyEntries))
						intent.PutExtra(pair.Split('=')[0], pair.Substring(pair.IndexOf('=') + 1));
					Android.App.Application.Context.StartActivity(intent);
					return null;
				case "signin":
					signInRedirect = new Uri(arg);
					return null;
				case "sleep":
					Application.Current.SendSleep();
					return null;
				case "resume":
					Application.Current.SendResume();
					return null;
				default:
					return "unknown command '" + verb + "': " + Help;
			}
		}

		/// <summary>
		/// The visible lists on the page, in tree order.
		/// </summary>
		static IEnumerable<ListView> Lists(Element element)
		{
			if (element is VisualElement visual && !visual.IsVisible)
				return new ListView[0];
			return (element is ListView list ? new[] { list } : new ListView[0])
				.Concat(((IElementController)element).LogicalChildren.ToList().SelectMany(Lists));
		}

		/// <summary>
		/// The layers shown, bottom first: the main page, each modal page, each popup; with the page shown in each and the layer's root.
		/// </summary>
		static List<(string kind, Page page, Page root)> Layers()
		{
			var layers = new List<(string, Page, Page)>();
			var main = Application.Current?.MainPage;
			if (main == null)
				return layers;
			layers.Add(("page", Leaf(main), main));
			foreach (var modal in main.Navigation.ModalStack)
				layers.Add(("modal", Leaf(modal), modal));
			foreach (var popup in PopupNavigation.Instance.PopupStack)
				layers.Add(("popup", popup, popup));
			return layers;
		}

		static readonly FieldInfo PendingActions = typeof(Page).GetField("_pendingActions", BindingFlags.Instance | BindingFlags.NonPublic);

		static Page Leaf(Page page)
		{
			while (true)
			{
				if (page is IPageContainer<Page> container && container.CurrentPage != null)
					page = container.CurrentPage;
				else if (page is FlyoutPage flyout && flyout.Detail != null)
					page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
				else
					return page;
			}
		}

		/// <summary>
		/// Does what the renderer does when another page comes to the front: Disappearing for the pages no longer shown, Appearing for the new ones.
		/// </summary>
		static void TrackShownPage()
		{
			var main = Application.Current?.MainPage;
			var now = new List<Page>();
			for (var page = main?.Navigation.ModalStack.LastOrDefault() ?? main; page != null; page = page is IPageContainer<Page> c ? c.CurrentPage : page is FlyoutPage f ? (f.IsPresented ? f.Flyout : f.Detail) : null)
				now.Add(page);
			// As a renderer does: what a shown page held for the platform (DisplayAlert) goes out.
			foreach (var pending in now.Select(p => (List<Action>)PendingActions.GetValue(p)).Where(l => l.Count > 0))
			{
				var actions = pending.ToArray();
				pending.Clear();
				foreach (var action in actions)
					action();
			}
			if (now.SequenceEqual(shown))
				return;
			var before = shown;
			shown = now;
			foreach (var page in before.AsEnumerable().Reverse().Where(p => !now.Contains(p)))
				page.SendDisappearing();
			foreach (var page in now.Where(p => !before.Contains(p)))
				page.SendAppearing();
		}

		class Item
		{
			public string Kind, Text, Line;
			public Element Element;
			public Item Row;
			public Action Tap;
		}

		static List<Item> Items(Page page)
		{
			var items = new List<Item>();
			var counts = new Dictionary<string, int>();
			string lastLabel = "";
			void Add(Item item, Item row)
			{
				item.Row = row;
				items.Add(item);
			}
			int Next(string kind) => counts[kind] = counts.TryGetValue(kind, out int n) ? n + 1 : 1;

			void Walk(Element element, Item row)
			{
				// Here only IsVisible hides a view; a view with Opacity 0 is still listed, though
				// the phone draws nothing for it.
				if (element is VisualElement visual && !visual.IsVisible)
					return;
				switch (element)
				{
					case Label label:
						string text = Clean(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);
						if (text == "")
							return;
						lastLabel = text;
						var tap = Tapper(label, row);
						Add(new Item { Kind = "label", Text = text, Element = label, Tap = tap, Line = "label: " + text + (tap != null && row == null ? " [tap]" : "") }, row);
						return;
					case Button button:
						string name = AutomationProperties.GetName(button);
						string caption = Clean(button.Text) + (string.IsNullOrEmpty(name) ? "" : " (" + name + ")");
						Add(new Item { Kind = "button", Text = caption, Element = button, Tap = () => { if (button.IsEnabled) button.SendClicked(); }, Line = "button: " + caption + (button.IsEnabled ? "" : " [disabled]") }, row);
						return;
					case ImageButton imageButton:
						string imageName = AutomationProperties.GetName(imageButton) ?? imageButton.Source?.ToString();
						// Unlike the Button case above, the tap is sent even when the ImageButton
						// is disabled, though on a phone a disabled view takes no touch.
						Add(new Item { Kind = "button", Text = imageName, Element = imageButton, Tap = () => imageButton.SendClicked(), Line = "button: " + imageName }, row);
						return;
					case Image image when Tapper(image, row, true) is Action imageTap:
						string source = image.Source is UriImageSource uri ? uri.Uri?.ToString() : image.Source is FileImageSource file ? file.File : image.Source?.GetType().Name;
						Add(new Item { Kind = "image", Text = source ?? "", Element = image, Tap = imageTap, Line = "image: " + source + " [tap]" }, row);
						return;
					case InputView input when input is Entry || input is Editor || input is SearchBar:
						string placeholder = Clean(input.Placeholder);
						string value = input is Entry e && e.IsPassword ? new string('*', (input.Text ?? "").Length) : Clean(input.Text);
						int index = Next("entry");
						Add(new Item { Kind = "entry", Text = index + " " + placeholder + " " + lastLabel, Element = input, Line = "entry " + index + ": " + placeholder + " = " + value }, row);
						return;
					case Switch toggle:
						int switchIndex = Next("switch");
						Add(new Item { Kind = "switch", Text = switchIndex + " " + lastLabel, Element = toggle, Line = "switch " + switchIndex + ": " + lastLabel + " = " + (toggle.IsToggled ? "on" : "off") }, row);
						return;
					case WebView web:
						Add(new Item { Kind = "web", Text = "", Line = "web: " + ((web.Source as UrlWebViewSource)?.Url ?? (web.Source as HtmlWebViewSource)?.Html) }, row);
						return;
					case ActivityIndicator spinner:
						if (spinner.IsRunning)
							Add(new Item { Kind = "busy", Text = "", Line = "busy..." }, row);
						return;
					case ListView list:
						WalkList(list);
						return;
					case ItemsView itemsView:
						WalkItems(itemsView);
						return;
				}
				foreach (var child in ((IElementController)element).LogicalChildren.ToList())
					Walk(child, row);
			}

			void AddRow(Element cellOrView, Action rowTap, IEnumerable<string> actions)
			{
				var row = new Item { Kind = "row", Element = cellOrView, Tap = rowTap };
				int first = items.Count;
				items.Add(row);
				row.Row = row;
				switch (cellOrView)
				{
					case TextCell textCell:
						Add(new Item { Kind = "label", Text = Clean(textCell.Text) + " " + Clean(textCell.Detail), Element = textCell, Tap = rowTap }, row);
						break;
					case SwitchCell switchCell:
						Add(new Item { Kind = "switch", Text = Next("switch") + " " + Clean(switchCell.Text), Element = switchCell, Line = Clean(switchCell.Text) + " = " + (switchCell.On ? "on" : "off") }, row);
						break;
					case ViewCell viewCell when viewCell.View != null:
						Walk(viewCell.View, row);
						break;
					case View view:
						Walk(view, row);
						break;
				}
				var parts = items.Skip(first + 1).Where(i => i.Row == row).Select(i => i.Kind == "switch" || i.Kind == "entry" || i.Kind == "image" ? i.Line : i.Text).Where(t => t != "");
				row.Text = string.Join(" | ", parts);
				row.Line = "row: " + row.Text + (actions.Any() ? "  [context: " + string.Join(", ", actions) + "]" : "");
			}

			void WalkList(ListView list)
			{
				if (list.IsRefreshing)
					Add(new Item { Kind = "busy", Text = "", Line = "busy..." }, null);
				if (list.Header is View header)
					Walk(header, null);
				var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
				if (list.IsGroupingEnabled)
				{
					for (int g = 0; g < templated.Count; g++)
					{
						var group = templated.GetGroup(g);
						if (group.HeaderContent is TextCell groupHeader)
							Add(new Item { Kind = "group", Text = Clean(groupHeader.Text), Line = "group: " + Clean(groupHeader.Text) }, null);
						else if (group.HeaderContent is ViewCell headerCell && headerCell.View != null)
							Walk(headerCell.View, null);
						for (int i = 0; i < group.Count; i++)
						{
							int gi = g, ii = i;
							var cell = group[i];
							AddRow(cell, () => list.NotifyRowTapped(gi, ii, cell), cell.ContextActions.Select(m => m.Text));
						}
					}
				}
				else
				{
					for (int i = 0; i < templated.Count; i++)
					{
						int ii = i;
						var cell = templated[i];
						AddRow(cell, () => list.NotifyRowTapped(ii, cell), cell.ContextActions.Select(m => m.Text));
					}
				}
				if (list.Footer is View footer)
					Walk(footer, null);
			}

			void WalkItems(ItemsView itemsView)
			{
				// Every item in ItemsSource gets a view here, created once and kept per item in
				// itemViews, and two items that are Equal share one view. The Android renderer
				// builds views only for the items on screen and reuses them as the list scrolls.
				var views = itemViews.GetOrCreateValue(itemsView);
				foreach (var item in (itemsView.ItemsSource as IEnumerable ?? new object[0]).Cast<object>().ToList())
				{
					if (!views.TryGetValue(item, out var view))
					{
						var template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : itemsView.ItemTemplate;
						view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
						view.BindingContext = item;
						view.Parent = itemsView;
						views[item] = view;
					}
					Action select = itemsView is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None ? () => selectable.SelectedItem = item : (Action)null;
					AddRow(view, select, new string[0]);
				}
			}

			foreach (var toolbarItem in page.ToolbarItems)
				Add(new Item { Kind = "button", Text = Clean(toolbarItem.Text), Element = toolbarItem, Tap = () => ((IMenuItemController)toolbarItem).Activate(), Line = "toolbar: " + Clean(toolbarItem.Text) }, null);
			if (NavigationPage.GetTitleView(page) is View titleView)
				Walk(titleView, null);
			Walk(page, null);
			return items;
		}

		/// <summary>
		/// A tap on a view goes to the nearest tap gesture at or above it (within its row), else to the row; with
		/// commandOnly (an image), only to a gesture that runs a command, else nowhere.
		/// </summary>
		static Action Tapper(View view, Item row, bool commandOnly = false)
		{
			for (Element element = view; element != null && !(element is Page) && element != row?.Element; element = element.Parent)
			{
				var gesture = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault(g => !commandOnly || g.Command != null);
				if (gesture != null)
				{
					var tapped = (View)element;
					return () => gesture.SendTapped(tapped);
				}
			}
			return commandOnly ? null : row?.Tap;
		}

		/// <summary>
		/// Searches the layers from the top: an exact text first, else the first text that contains it; "text#n" takes the n-th of them.
		/// </summary>
		static Item Find(string text, Func<Item, bool> filter)
		{
			int hash = text.LastIndexOf('#'), skip = 0;
			if (hash > 0 && int.TryParse(text.Substring(hash + 1), out int nth))
				(text, skip) = (text.Substring(0, hash), nth - 1);
			foreach (var (_, page, _) in Layers().AsEnumerable().Reverse())
			{
				var items = Items(page).Where(filter).ToList();
				var found = items.Where(i => string.Equals(i.Text, text, StringComparison.OrdinalIgnoreCase) || i.Text.StartsWith(text + " ")).Skip(skip).FirstOrDefault()
					?? items.Where(i => Contains(i.Text, text)).Skip(skip).FirstOrDefault();
				if (found != null)
					return found;
			}
			return null;
		}

		static bool Contains(string text, string part) => (text ?? "").IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;

		/// <summary>
		/// One line; icon-font glyphs (private use area) as \uXXXX.
		/// </summary>
		static string Clean(string text)
		{
			var clean = new StringBuilder();
			foreach (char c in (text ?? "").Replace("\r", "").Replace('\n', ' '))
				clean.Append(c >= '\uE000' && c <= '\uF8FF' ? "\\u" + ((int)c).ToString("X4") : c.ToString());
			return clean.ToString().Trim();
		}
	}
}
