using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalbeZo.Bases;
using Ixlevel.Forms.Helpers;
using Rg.Plugins.Popup.Pages;
using Ixlevel.Forms.API;

namespace Ixlevel.Forms.Pages
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class GamePlayPage2 : JalbeZo.Bases.BaseContentPage
	{
		/// <summary>
		/// Builds the cell for one question: an answered tile and an open tile are both created,
		/// and exactly one is shown through the AnsweredCorrect binding and its inverse.
		/// </summary>
		DataTemplate CreateQuestionTemplate ()
		{
			// Resources are looked up inside the factory, so each created cell resolves them when
			// it is built rather than when the template is made.
			return new DataTemplate (() => {
				var gameConverter = FindResource<IValueConverter> ("GameConverter");
				var inverseBoolConverter = FindResource<IValueConverter> ("InverseBoolConverter");
				var pointsStyle = FindResource<Style> ("GameButtonPoints");

				var root = new StackLayout {
					Padding = new Thickness (0),
					Margin = new Thickness (0),
					Spacing = 0
				};

				root.Children.Add (new BoxView { HeightRequest = 5 });

				// Tile for a question that has already been answered
				var answeredFrame = new Frame {
					Margin = new Thickness (0),
					Padding = new Thickness (0),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					CornerRadius = 5f
				};
				answeredFrame.SetBinding (VisualElement.IsVisibleProperty, new Binding ("AnsweredCorrect"));
				// The height comes from the page's binding context through qPage, not from the
				// item, so every tile follows the page's button height.
				answeredFrame.SetBinding (VisualElement.HeightRequestProperty, new Binding ("BindingContext.GameButtonHeight", source: qPage));
				// The whole tile is one accessibility element named by the converter; the labels
				// inside are removed from the tree so the points and user are not read twice.
				answeredFrame.SetBinding (AutomationProperties.NameProperty, new Binding (".", converter: gameConverter, converterParameter: "AccQuestionSummary"));
				AutomationProperties.SetIsInAccessibleTree (answeredFrame, true);
				var answeredBrush = new LinearGradientBrush {
					StartPoint = new Point (0, 0),
					EndPoint = new Point (0, 1)
				};
				answeredBrush.GradientStops.Add (new GradientStop { Color = Color.FromHex ("#616161"), Offset = 0.1f });
				answeredBrush.GradientStops.Add (new GradientStop { Color = Color.FromHex ("#2E2E2E"), Offset = 1f });
				answeredFrame.Background = answeredBrush;

				var answeredContent = new StackLayout {
					Padding = new Thickness (0),
					Margin = new Thickness (0),
					VerticalOptions = LayoutOptions.Center
				};

				var answeredPoints = new Label {
					Style = pointsStyle,
					Padding = new Thickness (0),
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Start
				};
				AutomationProperties.SetIsInAccessibleTree (answeredPoints, false);
				answeredPoints.SetBinding (Label.TextProperty, new Binding ("Point"));
				answeredContent.Children.Add (answeredPoints);

				var answeredUser = new Label {
					TextColor = Color.FromHex ("#AAAAAA"),
					Padding = new Thickness (0),
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.End
				};
				answeredUser.SetDynamicResource (Label.FontSizeProperty, "FontSizeSmall");
				AutomationProperties.SetIsInAccessibleTree (answeredUser, false);
				answeredUser.SetBinding (Label.TextProperty, new Binding ("AnsweredUserId", converter: gameConverter, converterParameter: "Username"));
				answeredContent.Children.Add (answeredUser);

				answeredFrame.Content = answeredContent;
				root.Children.Add (answeredFrame);

				// Tile for a question that can still be chosen
				var openFrame = new Frame {
					Margin = new Thickness (0),
					Padding = new Thickness (0),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					CornerRadius = 5f
				};
				// Inverse of the answered tile's visibility; if the two bindings disagree, a cell
				// shows both tiles or none.
				openFrame.SetBinding (VisualElement.IsVisibleProperty, new Binding ("AnsweredCorrect", converter: inverseBoolConverter));
				openFrame.SetBinding (VisualElement.HeightRequestProperty, new Binding ("BindingContext.GameButtonHeight", source: qPage));
				openFrame.SetBinding (AutomationProperties.NameProperty, new Binding (".", converter: gameConverter, converterParameter: "AccQuestionSummary"));
				AutomationProperties.SetIsInAccessibleTree (openFrame, true);
				var openBrush = new LinearGradientBrush {
					StartPoint = new Point (0, 0),
					EndPoint = new Point (0, 1)
				};
				openBrush.GradientStops.Add (new GradientStop { Color = Color.FromHex ("#6D548B"), Offset = 0.1f });
				openBrush.GradientStops.Add (new GradientStop { Color = Color.FromHex ("#352151"), Offset = 1f });
				openFrame.Background = openBrush;

				var frameTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
				// The command lives on the collection view's binding context, while the parameter
				// QuestionId comes from the item itself.
				frameTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.CmdClickQuestion", source: cvCategories));
				frameTap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("QuestionId"));
				openFrame.GestureRecognizers.Add (frameTap);

				var openPoints = new Label {
					Style = pointsStyle,
					Padding = new Thickness (0),
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				AutomationProperties.SetIsInAccessibleTree (openPoints, false);
				openPoints.SetBinding (Label.TextProperty, new Binding ("Point"));

				// The label gets its own tap recognizer with the same command and parameter, so a
				// tap on the points text also selects the question.
				var labelTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
				labelTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.CmdClickQuestion", source: cvCategories));
				labelTap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("QuestionId"));
				openPoints.GestureRecognizers.Add (labelTap);

				openFrame.Content = openPoints;
				root.Children.Add (openFrame);

				return root;
			});
		}

		/// <summary>
		/// Looks in the page's resources first, then falls back to the application's. The cast
		/// throws if the stored value is not a T, and the application indexer throws if the key is
		/// missing there.
		/// </summary>
		T FindResource<T> (string key)
		{
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return (T)value;
			return (T)Application.Current.Resources[key];
		}
	}
}
