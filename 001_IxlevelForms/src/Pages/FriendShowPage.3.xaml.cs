using Newtonsoft.Json;
using JalbeZo.Bases;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
	public partial class FriendShowPage : BaseContentPage
	{
		void __InitComponentRuntime () {
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof(global::Ixlevel.Forms.Pages.FriendShowPage));
			this.xTitle = this.FindByName<global::JalbeZo.Controls.Title> ("xTitle");
			this.listAchievements = this.FindByName<global::Xamarin.Forms.StackLayout> ("listAchievements");
		}

		/// <summary>
		/// Page resources win over application resources; returns null when neither has the key, so
		/// the casts below yield a null converter.
		/// </summary>
		object FindStaticResource (string key) {
			object value;
			if (Resources != null && Resources.TryGetValue (key, out value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue (key, out value))
				return value;
			return null;
		}

		DataTemplate CreateAchievementTemplate () {
			return new DataTemplate (() => {
				var stack = new StackLayout ();
				// The whole item is one accessible element named by the converter, so the image
				// and label below are hidden to avoid being read twice.
				AutomationProperties.SetIsInAccessibleTree (stack, true);
				stack.SetBinding (AutomationProperties.NameProperty,
					new Binding (".", converter: (IValueConverter)FindStaticResource ("ProfileConverter"), converterParameter: "AchievementAcc"));

				var tap = new TapGestureRecognizer ();
				// The command is looked up on the list's binding context, not the item's, since
				// each item's own context is the achievement; the tapped item itself goes out as
				// the parameter.
				tap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.CmdAchievementClicked", source: listAchievements));
				tap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
				tap.NumberOfTapsRequired = 1;
				stack.GestureRecognizers.Add (tap);

				var image = new Image ();
				AutomationProperties.SetIsInAccessibleTree (image, false);
				image.SetBinding (Image.SourceProperty,
					new Binding (".", converter: (IValueConverter)FindStaticResource ("ProfileConverter"), converterParameter: "Achievement"));
				stack.Children.Add (image);

				var label = new Label ();
				AutomationProperties.SetIsInAccessibleTree (label, false);
				label.BackgroundColor = Color.Transparent;
				// Dynamic, so the size follows later changes to the resource.
				label.SetDynamicResource (Label.FontSizeProperty, "FontSizeSmall");
				label.HorizontalTextAlignment = TextAlignment.Center;
				label.SetBinding (Label.TextProperty, "Title");
				label.TextColor = Color.White;
				stack.Children.Add (label);

				return stack;
			});
		}
	}
}
