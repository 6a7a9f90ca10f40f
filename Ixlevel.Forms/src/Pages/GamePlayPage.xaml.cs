/*
 * Shows one game as a horizontally scrolling list of categories, each listing its questions, and
 * builds the cell templates in code rather than XAML. A GamePlayVM created in the constructor is
 * the binding context, and the templates reach it through bindings whose source is cvCategories or
 * the page. The page hands named XAML elements to other code through read-only properties and
 * GetCategoriesView, and passes command packages outward through the OnPackageRelay event.
 * Scrolling updates four page indicators, whose opacity and accessibility names follow the first
 * visible category pair.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using JalbeZo.Bases;
using JalbeZo.Helpers;

using Ixlevel.Forms.Extensions;
using IxlevelShared;

namespace Ixlevel.Forms.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GamePlayPage : BaseContentPage
	{
        #region Data
        /// <summary>
        /// The game whose Categories supply the category names in the indicators' accessibility
        /// labels.
        /// </summary>
        bssGame _game;
        /// <summary>
        /// Horizontal offset from the most recent Scrolled event; only non-Android platforms use
        /// it, to work out the visible page.
        /// </summary>
        double scrollPos;
        #endregion

        public GamePlayPage (bssGame game)
		{
			// InitializeComponent must run first, because it creates cvCategories and the other
			// named elements that the following lines use.
			InitializeComponent ();
            // Each category cell is built by LoadCategoryTemplate, so its layout depends on that
            // method and not on the XAML.
            cvCategories.ItemTemplate = new DataTemplate(LoadCategoryTemplate);

            _game = game;

            // The view model gets the page itself, so it can use the reference properties and
            // methods below.
            this.BindingContext = new GamePlayVM(this, game);
		}

        #region People
        /// <summary>
        /// Read-only access to named XAML layouts, so code outside the page can fill or change them
        /// without reaching into the partial class.
        /// </summary>
        public StackLayout ProfileBox1Ref => ProfileBox1;
        public StackLayout ProfileBox2Ref => ProfileBox2;
        #endregion

        #region Title Updates
        /// <summary>
        /// Reference to the Scorebox stack page.
        /// </summary>
        public StackLayout ScoreBoxRef => ScoreBox;
        /// <summary>
        /// Reference to the Timer section of the Scorebox UI.
        /// </summary>
        public Label ScoreBoxTimerRef => ScoreBoxTimer;
        /// <summary>
        /// Reference to the Points (X:Y) section of the Scorebox UI.
        /// </summary>
        public Label ScoreBoxPointRef => ScoreBoxPoint;
        #endregion

        #region Communication with Server
        /// <summary>
        /// Delegate event to send packages down the chain to the server.
        /// </summary>
        public event Action<bssCommandPackage> OnPackageRelay;
        /// <summary>
        /// Method to update the badge counter on the title with the new unread count.
        /// </summary>
        /// <param name="badgeCount"></param>
        public void SetBadge(int badgeCount)
        {
            TopTitle.BadgeCount = badgeCount;
        }
        /// <summary>
        /// Method to call after the given package is sent.
        /// </summary>
        /// <param name="cp"></param>
        public void PackageRelay(bssCommandPackage cp)
        {
            // With no subscribers the null-conditional call does nothing, so the package is
            // dropped.
            OnPackageRelay?.Invoke(cp);
        }
        #endregion

        /// <summary>
        /// Returns reference to the Categores CollectionView
        /// </summary>
        /// <returns></returns>
        public CollectionView GetCategoriesView()
        {
            return cvCategories;
        }


        #region Page Indicator
        /// <summary>
        /// The offset is saved before the indicator update, because on non-Android platforms
        /// UpdatePageIndicator reads scrollPos and ignores its argument.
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
        /// Starts at -1, which no real index equals, so the first call always redraws the
        /// indicators.
        /// </summary>
        int lastIndex = -1;
        public void UpdatePageIndicator(int firstVisibleItemIndex)
        {
            bool doUpdate = false;
            int index = 0;

            // On Android the CollectionView's first visible item index is used as it stands. It is
            // stored only when it changes, so repeated Scrolled events for the same item return
            // early.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                if (firstVisibleItemIndex != lastIndex)
                {
                    lastIndex = firstVisibleItemIndex;
                    index = firstVisibleItemIndex;
                    doUpdate = true;
                }
            }
            else
            {
                // The page is the scroll offset divided by the width of one cell, truncated. For
                // example, an offset of 730 with CellWidthTwo of 360 gives 2.03, so index 2 and
                // the third indicator becomes active.
                index = (int)(scrollPos / ((GamePlayVM)BindingContext).CellWidthTwo);
                if (index != lastIndex)
                {
                    lastIndex = index;
                    doUpdate = true;
                }
            }

            // Nothing is logged or redrawn unless the page changed, which keeps the many Scrolled
            // events cheap.
            if (doUpdate == false)
            {
                return;
            }

            Log.Current.WriteLine("UpdatePageIndicator(" + index + " (Side: " + (index + 1) + "))");

            // The 0.25 value dims the pages that are not showing, and 1 marks the active one.
            var inactiveOpacity = 0.25f;
            var activeOpacity = 1;

            // Update the label behind each button to match the content showing
            string Cat(int i) => i < _game.Categories.Count ? _game.Categories[i].CategoryName : "";
            // Indicator k is labelled with categories k-1 and k, so neighbouring indicators share
            // a category. Cat returns an empty string past the end of Categories, so a game with
            // fewer than five categories still gets labels. Only the label matching index gets the
            // translated active marker.
            AutomationProperties.SetName(Indicator1,  Extension.Translate("IndicatorPage") + " 1" + (index.Equals(0) ? ", " + Extension.Translate("IndicatorActive") : "") +  " (" + Cat(0) + " + " + Cat(1) + ")");
            AutomationProperties.SetName(Indicator2, Extension.Translate("IndicatorPage") + " 2" + (index.Equals(1) ? ", " + Extension.Translate("IndicatorActive") : "") + " (" + Cat(1) + " + " + Cat(2) + ")");
            AutomationProperties.SetName(Indicator3, Extension.Translate("IndicatorPage") + " 3" + (index.Equals(2) ? ", " + Extension.Translate("IndicatorActive") : "") + " (" + Cat(2) + " + " + Cat(3) + ")");
            AutomationProperties.SetName(Indicator4, Extension.Translate("IndicatorPage") + " 4" + (index.Equals(3) ? ", " + Extension.Translate("IndicatorActive") : "") + " (" + Cat(3) + " + " + Cat(4) + ")");

            // Set the opacity of the associated label button to 1 and all the rest to .25f
            Indicator1.Opacity = inactiveOpacity;
            Indicator2.Opacity = inactiveOpacity;
            Indicator3.Opacity = inactiveOpacity;
            Indicator4.Opacity = inactiveOpacity;

            // All four are dimmed first and at most one is brightened. An index of 4 or more
            // leaves every indicator dimmed.
            if (index.Equals(0))
            {
                Indicator1.Opacity = activeOpacity;
            }
            else if (index.Equals(1))
            {
                Indicator2.Opacity = activeOpacity;
            }
            else if (index.Equals(2))
            {
                Indicator3.Opacity = activeOpacity;
            }
            else if (index.Equals(3))
            {
                Indicator4.Opacity = activeOpacity;
            }

        }
        #endregion

        /// <summary>
        /// Builds one category cell: a frame sized by the view model, a header with a plate image
        /// and the category name, and a bindable list of that category's questions. The frame's own
        /// binding context is the category item, so view model values are reached through
        /// cvCategories.
        /// </summary>
        private object LoadCategoryTemplate()
        {
            var frame = new Frame
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0)
            };
            // The path starts with BindingContext on cvCategories, so padding and width come from
            // the page's view model rather than the category.
            frame.SetBinding(Xamarin.Forms.Layout.PaddingProperty, new Binding("BindingContext.CategoryCellPadding", source: cvCategories));
            frame.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.CellWidthTwo", source: cvCategories));

            var outerLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };

            var headerGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(5, 0, 0, 0)
            };
            // Here the source is the page, and the path reads its BindingContext, which is the
            // same view model as cvCategories'.
            headerGrid.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.GameCategoryHeight", source: this));

            var plateImage = new Image
            {
                BackgroundColor = Color.Transparent,
                Aspect = Aspect.Fill,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Source = "Plate",
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // The plate is decoration only, so screen readers skip it and read the name label
            // instead.
            AutomationProperties.SetIsInAccessibleTree(plateImage, false);
            plateImage.SetDynamicResource(VisualElement.HeightRequestProperty, "GameButtonHeight");
            plateImage.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.CellWidthTwo", source: cvCategories));
            headerGrid.Children.Add(plateImage);

            object fontFamily;
            // The bold font is looked up in the page's resources first and then in the
            // application's. If neither has it, the label gets no font family.
            if (!Resources.TryGetValue("FontFamilyBold", out fontFamily))
            {
                Application.Current.Resources.TryGetValue("FontFamilyBold", out fontFamily);
            }

            var categoryLabel = new Label
            {
                TextColor = Color.LightGray,
                FontFamily = fontFamily as string,
                Padding = new Thickness(5),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            categoryLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize");
            // The category name is both the visible text and the name that screen readers speak.
            categoryLabel.SetBinding(AutomationProperties.NameProperty, "CategoryName");
            categoryLabel.SetBinding(Label.TextProperty, "CategoryName");
            headerGrid.Children.Add(categoryLabel);

            outerLayout.Children.Add(headerGrid);

            var lvQuestions = new StackLayout
            {
                StyleId = "lvQuestions",
                Margin = new Thickness(0),
                Padding = new Thickness(5, 0, 0, 0)
            };
            lvQuestions.SetBinding(BindableLayout.ItemsSourceProperty, "Questions");
            // Each question in the category's Questions collection is drawn by
            // LoadQuestionTemplate inside this plain StackLayout.
            BindableLayout.SetItemTemplate(lvQuestions, new DataTemplate(LoadQuestionTemplate));
            outerLayout.Children.Add(lvQuestions);

            // Each generated cell gets its own name scope in which lvQuestions is registered, so a
            // name lookup from inside a cell finds that cell's own question list.
            Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(frame, nameScope);
            nameScope.RegisterName("lvQuestions", lvQuestions);

            frame.Content = outerLayout;
            return frame;
        }

        //-------------------------------------------------------------------------
        //BindingTemplate -------------------------------------------------
        //-------------------------------------------------------------------------
        //
		private object LoadQuestionTemplate()
		{
			// The resources are looked up again each time the template creates an item. The casts
			// throw if a key holds an object of another type.
			var gameConverter = (IValueConverter)FindResource("GameConverter");
			var inverseBoolConverter = (IValueConverter)FindResource("InverseBoolConverter");
			var pointsStyle = (Style)FindResource("GameButtonPoints");

			var layout = new StackLayout
			{
				Padding = 0,
				Margin = 0,
				Spacing = 0
			};

			// A fixed five-unit spacer separates each question from the one above it.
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
			// The grey answered frame and the purple open frame bind to AnsweredCorrect with
			// opposite converters, so only one of them shows for a question.
			answeredFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("AnsweredCorrect"));
			answeredFrame.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.GameButtonHeight", source: qPage));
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
			playerNameLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall");
			AutomationProperties.SetIsInAccessibleTree(playerNameLabel, false);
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
			// Only the open frame has tap handlers, so answered questions cannot be picked again
			// through this template.
			openFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("AnsweredCorrect", converter: inverseBoolConverter));
			openFrame.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.GameButtonHeight", source: qPage));
			openFrame.SetBinding(AutomationProperties.NameProperty, new Binding(".", converter: gameConverter, converterParameter: "AccQuestionSummary"));
			AutomationProperties.SetIsInAccessibleTree(openFrame, true);

			// Tapping the frame runs the view model's CmdClickQuestion with the question's
			// QuestionId.
			var frameTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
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

			// The points label gets its own recognizer with the same command and parameter, so a
			// tap on the label also selects the question.
			var labelTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			labelTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CmdClickQuestion", source: cvCategories));
			labelTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("QuestionId"));
			openPointsLabel.GestureRecognizers.Add(labelTap);

			openFrame.Content = openPointsLabel;
			layout.Children.Add(openFrame);

			return layout;
		}

		/// <summary>
		/// Looks up a key in the page's resources first and falls back to the application's
		/// resources.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;

			return Application.Current.Resources[key];
		}
    }
}
