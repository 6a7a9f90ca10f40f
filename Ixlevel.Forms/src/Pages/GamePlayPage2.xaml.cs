/*
 * The page builds its category carousel and question tiles in code and keeps a four-dot page
 * indicator in step with horizontal scrolling. The constructor installs the category template,
 * keeps the game and sets a GamePlayVM2 as binding context. Each category cell shows a plate with
 * the category name over its questions. Each question gets two tiles, one shown when
 * AnsweredCorrect is true and one that can be tapped when it is false. Scrolling of cvCategories
 * drives UpdatePageIndicator, which remembers the last index in lastIndex so that it only redraws
 * the indicators when the page changes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using IxlevelShared;
using JalbeZo.Bases;
using JalbeZo.Helpers;
using Extension = Ixlevel.Forms.Extensions.Extension;
using Ixlevel.Forms.Helpers;
using Rg.Plugins.Popup.Pages;
using Ixlevel.Forms.Styles;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GamePlayPage2 : BaseContentPage
    {
        /// <summary>
        /// Read only by UpdatePageIndicator, which takes the indicators' accessible category names
        /// from it.
        /// </summary>
        private bssGame _game;
        /// <summary>
        /// Raised only through PackageRelay; the ?. call makes a relay with no subscribers do
        /// nothing.
        /// </summary>
        public event Action<bssCommandPackage> OnPackageRelay;

        /// <summary>
        /// Last horizontal offset reported by cvCategories; only the non-Android path of
        /// UpdatePageIndicator reads it.
        /// </summary>
        private double scrollPos;

        /// <summary>
        /// Starts at -1 so the first index computed, even 0, differs from it and triggers the first
        /// indicator update.
        /// </summary>
        private int lastIndex = -1;

        public GamePlayPage2(bssGame game)
        {
            InitializeComponent();
            // DataTemplate runs CreateCategoryTemplate for every cell it creates, so each cell
            // gets its own control tree.
            cvCategories.ItemTemplate = new DataTemplate(CreateCategoryTemplate);
            _game = game;

            // Start and Stop use the same key and time only the view model construction.
            Timing.Current.Start("GamePageCreateVM");
            // The view model receives the page as well as the game, and the template bindings that
            // use cvCategories or qPage as source read their values from this context.
            BindingContext = new GamePlayVM2(this, game);
            Timing.Current.Stop("GamePageCreateVM");

        }
                
        /// <summary>
        /// These properties give code outside the page access to elements named in XAML.
        /// </summary>
        public StackLayout ProfileBox1Ref => ProfileBox1;
        public StackLayout ProfileBox2Ref => ProfileBox2;
        public StackLayout ScoreBoxRef => ScoreBox;
        public Label ScoreBoxTimerRef => ScoreBoxTimer;
        public Label ScoreBoxPointRef => ScoreBoxPoint;
       
       
        /// <summary>
        /// The count goes straight to TopTitle with no range check here.
        /// </summary>
        public void SetBadge(int badgeCount)
        {
            TopTitle.BadgeCount = badgeCount;
        }

        public void PackageRelay(bssCommandPackage cp)
        {
            OnPackageRelay?.Invoke(cp);
        }

        public CollectionView GetCategoriesView() => cvCategories;

        /// <summary>
        /// The offset must be stored before the call, because the non-Android path works from
        /// scrollPos and ignores the index argument.
        /// </summary>
        private void cvCategories_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            scrollPos = e.HorizontalOffset;
            UpdatePageIndicator(e.FirstVisibleItemIndex);
        }

        public void ScrollToPage(int page)
        {

        }

        /// <summary>
        /// Works out the active page for each platform and, only when it differs from lastIndex,
        /// rewrites the names and opacities of all four indicators.
        /// </summary>
        public void UpdatePageIndicator(int firstVisibleItemIndex)
        {
            bool ready = false;
            int actualIndex = 0;

            // On Android the index reported by the event is used as is; other platforms derive it
            // from the offset.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                if (firstVisibleItemIndex != lastIndex)
                {
                    lastIndex = firstVisibleItemIndex;
                    actualIndex = firstVisibleItemIndex;
                    ready = true;
                }
            }
            else
            {
                // The cast truncates the result. For example, with an offset of 750 and a
                // CellWidthTwo of 300 the result is 2.5, which becomes 2, so the third indicator
                // lights. CellWidthTwo also sizes each cell in the template, which keeps this math
                // in step with the layout.
                var newIndex = (int)(scrollPos / ((GamePlayVM2)BindingContext).CellWidthTwo);

                if (newIndex != lastIndex)
                {
                    lastIndex = newIndex;
                    ready = true;
                    actualIndex = newIndex;
                }
            }

            // If the index has not changed, the method does nothing, so repeated scroll events for
            // the same page cost nothing.
            if (ready)
            {

                // The log shows the zero-based index and the one-based side number next to each
                // other.
                Log.Current.WriteLine("UpdatePageIndicator(" + actualIndex + " (Side: " + (actualIndex + 1) + "))");

                var inactiveOpacity = 0.25f;
                var activeOpacity = 1f;


                // Each indicator covers two neighbouring categories, so page n names categories
                // n-1 and n. Four pages read indices 0 through 4; a missing category names as "".
                string Cat(int n) => n < _game.Categories.Count ? _game.Categories[n].CategoryName : "";
                // Only the indicator that matches actualIndex gets the translated active marker.
                // For example, with actualIndex 1 and categories A, B and C, Indicator2 reads page
                // 2, active, (B + C).
                AutomationProperties.SetName(Indicator1, Extension.Translate("IndicatorPage") + " 1" + (actualIndex.Equals(0) ? ", " + Extension.Translate("IndicatorActive") : "") + " (" + Cat(0) + " + " + Cat(1) + ")");
                AutomationProperties.SetName(Indicator2, Extension.Translate("IndicatorPage") + " 2" + (actualIndex.Equals(1) ? ", " + Extension.Translate("IndicatorActive") : "") + " (" + Cat(1) + " + " + Cat(2) + ")");
                AutomationProperties.SetName(Indicator3, Extension.Translate("IndicatorPage") + " 3" + (actualIndex.Equals(2) ? ", " + Extension.Translate("IndicatorActive") : "") + " (" + Cat(2) + " + " + Cat(3) + ")");
                AutomationProperties.SetName(Indicator4, Extension.Translate("IndicatorPage") + " 4" + (actualIndex.Equals(3) ? ", " + Extension.Translate("IndicatorActive") : "") + " (" + Cat(3) + " + " + Cat(4) + ")");


                // All four indicators are dimmed first and then at most one is raised again, so an
                // index of 4 or more leaves every indicator dim.
                Indicator1.Opacity = inactiveOpacity;
                Indicator2.Opacity = inactiveOpacity;
                Indicator3.Opacity = inactiveOpacity;
                Indicator4.Opacity = inactiveOpacity;


                if (actualIndex.Equals(0))
                {
                    Indicator1.Opacity = activeOpacity;
                }
                else if (actualIndex.Equals(1))
                {
                    Indicator2.Opacity = activeOpacity;
                }
                else if (actualIndex.Equals(2))
                {
                    Indicator3.Opacity = activeOpacity;
                }
                else if (actualIndex.Equals(3))
                {
                    Indicator4.Opacity = activeOpacity;
                }
            }

        }

		/// <summary>
		/// Builds one category cell: a plate image with the name label in a grid, above a stack of
		/// question tiles, all wrapped in a frame whose padding and width come from the view model.
		/// </summary>
		private object CreateCategoryTemplate()
		{
			var plateImage = new Image
			{
				BackgroundColor = Color.Transparent,
				Aspect = Aspect.Fill,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Source = "Plate",
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			// The plate is only decoration, so it is hidden from screen readers and the label
			// announces the category name.
			AutomationProperties.SetIsInAccessibleTree(plateImage, false);
			plateImage.SetDynamicResource(VisualElement.HeightRequestProperty, "GameButtonHeight");
			// The item's own BindingContext is the category, so view model values are reached
			// through cvCategories as source.
			plateImage.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.CellWidthTwo", source: cvCategories));

			var categoryLabel = new Label
			{
				TextColor = Color.LightGray,
				FontFamily = (string)Application.Current.Resources["FontFamilyBold"],
				Padding = new Thickness(5),
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};
			categoryLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize");
			// The category's CategoryName supplies both the screen reader name and the visible
			// text.
			categoryLabel.SetBinding(AutomationProperties.NameProperty, "CategoryName");
			categoryLabel.SetBinding(Label.TextProperty, "CategoryName");

			var categoryGrid = new Grid
			{
				BackgroundColor = Color.Transparent,
				ColumnSpacing = 0,
				RowSpacing = 0,
				Margin = new Thickness(0),
				Padding = new Thickness(5, 0, 0, 0)
			};
			// The height comes from the BindingContext of qPage and not from cvCategories.
			categoryGrid.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.GameCategoryHeight", source: qPage));
			categoryGrid.Children.Add(plateImage);
			categoryGrid.Children.Add(categoryLabel);

			var lvQuestions = new StackLayout
			{
				StyleId = "lvQuestions",
				Margin = new Thickness(0),
				Padding = new Thickness(5, 0, 0, 0)
			};
			lvQuestions.SetBinding(BindableLayout.ItemsSourceProperty, "Questions");
			// BindableLayout creates a tile for every question at once. Each cell calls
			// CreateQuestionTemplate, so each cell gets a new DataTemplate.
			BindableLayout.SetItemTemplate(lvQuestions, CreateQuestionTemplate());

			var cellLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical
			};
			cellLayout.Children.Add(categoryGrid);
			cellLayout.Children.Add(lvQuestions);

			var categoryFrame = new Frame
			{
				BackgroundColor = Color.Transparent,
				Margin = new Thickness(0),
				Content = cellLayout
			};
			// The frame gets its own name scope so that the question stack can be found by the
			// name lvQuestions within this cell.
			var nameScope = new Xamarin.Forms.Internals.NameScope();
			Xamarin.Forms.Internals.NameScope.SetNameScope(categoryFrame, nameScope);
			((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("lvQuestions", lvQuestions);
			categoryFrame.SetBinding(Xamarin.Forms.Layout.PaddingProperty, new Binding("BindingContext.CategoryCellPadding", source: cvCategories));
			// Uses the same CellWidthTwo value that UpdatePageIndicator divides the scroll offset
			// by.
			categoryFrame.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.CellWidthTwo", source: cvCategories));

			return categoryFrame;
		}

		/// <summary>
		/// Returns a template that builds both tiles for one question. The bindings make sure only
		/// one of them is visible at a time.
		/// </summary>
		DataTemplate CreateQuestionTemplate ()
		{
			return new DataTemplate (() => {
				// Resources are looked up each time a tile is built, first on the page and then in
				// the application.
				var gameConverter = FindResource<IValueConverter> ("GameConverter");
				var inverseBoolConverter = FindResource<IValueConverter> ("InverseBoolConverter");
				var pointsStyle = FindResource<Style> ("GameButtonPoints");

				var root = new StackLayout {
					Padding = new Thickness (0),
					Margin = new Thickness (0),
					Spacing = 0
				};

				// Root spacing is zero, so this box is the only gap between the tiles.
				root.Children.Add (new BoxView { HeightRequest = 5 });

				// Tile for a question that has already been answered
				var answeredFrame = new Frame {
					Margin = new Thickness (0),
					Padding = new Thickness (0),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					CornerRadius = 5f
				};
				// This frame is visible when AnsweredCorrect is true, and openFrame below uses the
				// inverted value.
				answeredFrame.SetBinding (VisualElement.IsVisibleProperty, new Binding ("AnsweredCorrect"));
				answeredFrame.SetBinding (VisualElement.HeightRequestProperty, new Binding ("BindingContext.GameButtonHeight", source: qPage));
				// The "." path passes the whole question to the converter, which makes the summary
				// named by the parameter.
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
				// gameConverter turns the stored user id into a display name.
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
				// Inverting AnsweredCorrect keeps exactly one of the two tiles visible.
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
				// The tile's own context is the question, so the command is reached through
				// cvCategories and the QuestionId is passed as its parameter.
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

				// The points label carries its own recognizer with the same command and parameter
				// as the frame.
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
		/// Page resources win over application resources. A missing application key or a value of
		/// the wrong type throws here.
		/// </summary>
		T FindResource<T> (string key)
		{
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return (T)value;
			return (T)Application.Current.Resources[key];
		}

        private sealed partial class lp
        {
            /// <summary>
            /// Builds a grid whose columns come from a dynamic resource. The message label spans
            /// the first two columns, and two arrow frames sit in column 1 on top of it.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    BackgroundColor = Color.Transparent
                };
                grid.SetDynamicResource(Grid.ColumnDefinitionsProperty, "GridColumnDefinitionsGame");

                var messageLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center
                };
                messageLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall");
                Grid.SetColumnSpan(messageLabel, 2);
                messageLabel.SetBinding(Label.TextProperty, "Message");
                grid.Children.Add(messageLabel);

                // The two arrows differ only in their visibility path and gradient colours, and
                // their bindings decide which one shows.
                grid.Children.Add(CreateArrowFrame("IsGameArrowPurple", Color.FromRgb(109, 84, 139), Color.FromRgb(53, 33, 81)));
                grid.Children.Add(CreateArrowFrame("IsGameArrowGrey", Color.FromRgb(97, 97, 97), Color.FromRgb(51, 51, 51)));

                return grid;
            }

            /// <summary>
            /// Builds one gradient frame holding the Since text. Its corner radius, margin and
            /// label padding come from dynamic resources.
            /// </summary>
            private static Frame CreateArrowFrame(string visibilityPath, Color topColor, Color bottomColor)
            {
                var frame = new Frame
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    Padding = new Thickness(0)
                };
                frame.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
                Grid.SetColumn(frame, 1);
                Grid.SetColumnSpan(frame, 2);
                frame.SetDynamicResource(Frame.CornerRadiusProperty, "ArrowFrameCornerRadius");
                frame.SetDynamicResource(View.MarginProperty, "ArrowFrameMargin");

                var brush = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1)
                };
                brush.GradientStops.Add(new GradientStop(topColor, 0.1f));
                brush.GradientStops.Add(new GradientStop(bottomColor, 1f));
                frame.Background = brush;

                var sinceLabel = new Label
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                // FontSize is set locally after the style, so the FontSizeSmall resource takes
                // precedence over any font size in FontGameSince.
                sinceLabel.SetDynamicResource(VisualElement.StyleProperty, "FontGameSince");
                sinceLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall");
                sinceLabel.SetBinding(Label.TextProperty, "Since");
                sinceLabel.SetDynamicResource(Label.PaddingProperty, "ArrowLabelPadding");

                frame.Content = sinceLabel;
                return frame;
            }
        }
    }


}
