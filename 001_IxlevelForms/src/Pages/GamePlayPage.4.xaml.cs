using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
	public partial class GamePlayPage
	{
        //-------------------------------------------------------------------------
        //BindingTemplate -------------------------------------------------
        //-------------------------------------------------------------------------
        //
		private object LoadQuestionTemplate()
		{
			// Page resources are checked first, then application resources; a missing key in both
			// makes the application lookup throw.
			var gameConverter = (IValueConverter)FindResource("GameConverter");
			var inverseBoolConverter = (IValueConverter)FindResource("InverseBoolConverter");
			var pointsStyle = (Style)FindResource("GameButtonPoints");

			var layout = new StackLayout
			{
				Padding = 0,
				Margin = 0,
				Spacing = 0
			};

			layout.Children.Add(new BoxView { HeightRequest = 5 });

			var answeredFrame = new Frame
			{
				Margin = 0,
				Padding = 0,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				CornerRadius = 5,
				Background = new LinearGradientBrush
				{
					StartPoint = new Point(0, 0),
					EndPoint = new Point(0, 1),
					GradientStops =
					{
						new GradientStop(Color.FromHex("#616161"), 0.1f),
						new GradientStop(Color.FromHex("#2E2E2E"), 1.0f)
					}
				}
			};
			// Answered and open frames share the tile slot; the boolean binding and its inverse
			// keep only one of them on screen.
			answeredFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("AnsweredCorrect"));
			// Height comes from the page's binding context rather than the item, so every tile
			// shares one height.
			answeredFrame.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.GameButtonHeight", source: qPage));
			// The frame carries the spoken summary while its child labels are hidden from the
			// accessibility tree, so screen readers announce one summary per tile instead of
			// reading points and name separately.
			answeredFrame.SetBinding(AutomationProperties.NameProperty, new Binding(".", converter: gameConverter, converterParameter: "AccQuestionSummary"));
			AutomationProperties.SetIsInAccessibleTree(answeredFrame, true);

			var answeredContent = new StackLayout
			{
				Padding = 0,
				Margin = 0,
				VerticalOptions = LayoutOptions.Center
			};

			var answeredPointsLabel = new Label
			{
				Style = pointsStyle,
				Padding = 0,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start
			};
			AutomationProperties.SetIsInAccessibleTree(answeredPointsLabel, false);
			answeredPointsLabel.SetBinding(Label.TextProperty, new Binding("Point"));
			answeredContent.Children.Add(answeredPointsLabel);

			// PLAYER NAME
			var playerNameLabel = new Label
			{
				TextColor = Color.FromHex("#AAAAAA"),
				Padding = 0,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.End
			};
			// Dynamic resource lets the font size follow later changes to FontSizeSmall.
			playerNameLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall");
			AutomationProperties.SetIsInAccessibleTree(playerNameLabel, false);
			// The label binds the user id, and the converter turns it into a display name.
			playerNameLabel.SetBinding(Label.TextProperty, new Binding("AnsweredUserId", converter: gameConverter, converterParameter: "Username"));
			answeredContent.Children.Add(playerNameLabel);

			answeredFrame.Content = answeredContent;
			layout.Children.Add(answeredFrame);

			var openFrame = new Frame
			{
				Margin = 0,
				Padding = 0,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				CornerRadius = 5,
				Background = new LinearGradientBrush
				{
					StartPoint = new Point(0, 0),
					EndPoint = new Point(0, 1),
					GradientStops =
					{
						new GradientStop(Color.FromHex("#6D548B"), 0.1f),
						new GradientStop(Color.FromHex("#352151"), 1.0f)
					}
				}
			};
			openFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("AnsweredCorrect", converter: inverseBoolConverter));
			openFrame.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.GameButtonHeight", source: qPage));
			openFrame.SetBinding(AutomationProperties.NameProperty, new Binding(".", converter: gameConverter, converterParameter: "AccQuestionSummary"));
			AutomationProperties.SetIsInAccessibleTree(openFrame, true);

			var frameTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			// The command lives on the categories view's context, not on the item, so the binding
			// reaches out to cvCategories.
			frameTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CmdClickQuestion", source: cvCategories));
			frameTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("QuestionId"));
			openFrame.GestureRecognizers.Add(frameTap);

			var openPointsLabel = new Label
			{
				Style = pointsStyle,
				Padding = 0,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			AutomationProperties.SetIsInAccessibleTree(openPointsLabel, false);
			openPointsLabel.SetBinding(Label.TextProperty, new Binding("Point"));

			// The label gets its own tap recognizer, so taps landing on the points text also pick
			// the question.
			var labelTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			labelTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CmdClickQuestion", source: cvCategories));
			labelTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("QuestionId"));
			openPointsLabel.GestureRecognizers.Add(labelTap);

			openFrame.Content = openPointsLabel;
			layout.Children.Add(openFrame);

			return layout;
		}

		private object FindResource(string key)
		{
			// Falls back to Application.Current.Resources, which is assumed non-null here.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;

			return Application.Current.Resources[key];
		}
	}
}
