using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
    public partial class TourPlayPage
    {
        /// <summary>
        /// Builds one question tile as four stacked frames, each shown only while its own state
        /// flag is true. If several flags are true, their frames stack and the tile grows. If none
        /// is true, only the grey outer frame remains.
        /// </summary>
        View CreateQuestionView()
        {
            Frame pastFrame = CreateQuestionFrame("IsPast", "#616161", "#2E2E2E",
                CreateCategoryLabel(), CreatePointLabel(), CreateScoreLabel());

            Frame pastCorrectFrame = CreateQuestionFrame("IsPastCorrect", "#61A161", "#2E2E2E",
                CreateCategoryLabel(), CreatePointLabel(), CreateScoreLabel());

            Frame currentFrame = CreateQuestionFrame("IsCurrent", "#6D548B", "#352151",
                CreateCategoryLabel(), CreatePointLabel());
            // Only the current question is tappable. Past and future tiles ignore taps.
            currentFrame.GestureRecognizers.Add(CreateQuestionTap());

            Frame futureFrame = CreateQuestionFrame("IsFuture", "#6D548B", "#352151",
                CreatePointLabel());
            // Future tiles reuse the current colours, so this fade is what tells them apart from
            // the current tile.
            futureFrame.Opacity = 0.35;

            StackLayout qHeader = new StackLayout
            {
                Margin = 0,
                Padding = 0,
                Children = {
                    new Frame
                    {
                        // Right and bottom margins leave a 5-unit gap between neighbouring tiles.
                        Margin = new Thickness(0, 0, 5, 5),
                        Padding = 0,
                        Background = new SolidColorBrush(Color.FromHex("#444444")),
                        CornerRadius = 5,
                        Content = new StackLayout
                        {
                            Orientation = StackOrientation.Vertical,
                            Children =
                            {
                                pastFrame,
                                pastCorrectFrame,
                                currentFrame,
                                futureFrame
                            }
                        }
                    }
                }
            };
            // Width comes from qBody's binding context, not the question item, so every tile
            // shares one cell width.
            qHeader.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.CellWidth3", source: qBody));

            return qHeader;
        }

        Frame CreateQuestionFrame(string visibilityPath, string topColor, string bottomColor, params View[] labels)
        {
            StackLayout content = new StackLayout
            {
                Padding = 0,
                Margin = 0,
                VerticalOptions = LayoutOptions.Center
            };
            // Labels are stacked in the order passed. Past tiles show category, points and score,
            // while future tiles show points only.
            foreach (View label in labels)
                content.Children.Add(label);

            Frame frame = new Frame
            {
                Margin = 0,
                Padding = 0,
                HeightRequest = 75,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 5,
                Background = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops =
                    {
                        new GradientStop { Color = Color.FromHex(topColor), Offset = 0.1f },
                        new GradientStop { Color = Color.FromHex(bottomColor), Offset = 1.0f },
                    }
                },
                Content = content
            };
            frame.SetBinding(VisualElement.IsVisibleProperty, "IsPast" == visibilityPath ? new Binding("IsPast") : new Binding(visibilityPath));

            return frame;
        }

        TapGestureRecognizer CreateQuestionTap()
        {
            TapGestureRecognizer tap = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            // The command lives on flQuestions' binding context, because the tile's own context is
            // the question item.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CmdClickQuestion", source: flQuestions));
            // The tapped question's QuestionId is passed as the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("QuestionId"));

            return tap;
        }

        static Label CreateCategoryLabel()
        {
            Label label = new Label
            {
                TextColor = Color.White,
                Padding = 0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            // A dynamic resource, so the label follows any later change to FontSizeSmall.
            label.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall");
            // Kept out of the accessibility tree, so screen readers skip this text.
            AutomationProperties.SetIsInAccessibleTree(label, false);
            label.SetBinding(Label.TextProperty, new Binding("CategoryName"));

            return label;
        }

        static Label CreatePointLabel()
        {
            Label label = new Label
            {
                Style = (Style)Application.Current.Resources["GameButtonPoints"],
                Padding = 0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            AutomationProperties.SetIsInAccessibleTree(label, false);
            label.SetBinding(Label.TextProperty, new Binding("Point"));

            return label;
        }

        static Label CreateScoreLabel()
        {
            Label label = new Label
            {
                TextColor = Color.FromHex("#AAAAAA"),
                Padding = 0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            label.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall");
            AutomationProperties.SetIsInAccessibleTree(label, false);
            label.SetBinding(Label.TextProperty, new Binding("ScoreUI"));

            return label;
        }
    }
}
