// Stand-in for Xamarin.CommunityToolkit: Expander, a header that shows or hides its content when tapped.
using System.Windows.Input;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.UI.Views
{
	/// <summary>
	/// This stub has no expansion direction, animation settings or Tapped event, which the
	/// toolkit's Expander offers.
	/// </summary>
	public class Expander : ContentView
	{
		public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null,
			propertyChanged: (b, o, n) => ((Expander)b).OnHeaderChanged((View)o, (View)n));

		public static new readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), null,
			propertyChanged: (b, o, n) => ((Expander)b).OnContentChanged((View)o, (View)n));

		public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
			propertyChanged: (b, o, n) => ((Expander)b).UpdateContentVisibility());

		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(Expander));

		public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(Expander));

		readonly StackLayout layout = new StackLayout { Spacing = 0 };
		readonly TapGestureRecognizer headerTap = new TapGestureRecognizer();

		public Expander()
		{
			headerTap.Tapped += (s, e) => OnHeaderTapped();
			base.Content = layout;
		}

		public View Header
		{
			get { return (View)GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}

		public new View Content
		{
			get { return (View)GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}

		public bool IsExpanded
		{
			get { return (bool)GetValue(IsExpandedProperty); }
			set { SetValue(IsExpandedProperty, value); }
		}

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public object CommandParameter
		{
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}

		/// <summary>
		/// A tap on the header flips IsExpanded, then runs Command with CommandParameter.
		/// </summary>
		void OnHeaderTapped()
		{
			IsExpanded = !IsExpanded;
			if (Command != null && Command.CanExecute(CommandParameter))
				Command.Execute(CommandParameter);
		}

		void OnHeaderChanged(View oldHeader, View newHeader)
		{
			if (oldHeader != null)
			{
				oldHeader.GestureRecognizers.Remove(headerTap);
				layout.Children.Remove(oldHeader);
			}
			if (newHeader != null)
			{
				newHeader.GestureRecognizers.Add(headerTap);
				layout.Children.Insert(0, newHeader);
			}
		}

		void OnContentChanged(View oldContent, View newContent)
		{
			if (oldContent != null)
				layout.Children.Remove(oldContent);
			if (newContent != null)
			{
				layout.Children.Add(newContent);
				UpdateContentVisibility();
			}
		}

		/// <summary>
		/// The content appears or vanishes at once through IsVisible, whereas the toolkit's
		/// Expander animates the change in size.
		/// </summary>
		void UpdateContentVisibility()
		{
			if (Content != null)
				Content.IsVisible = IsExpanded;
		}
	}
}
