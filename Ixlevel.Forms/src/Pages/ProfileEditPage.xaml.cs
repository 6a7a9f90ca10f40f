/*
 * Builds the profile edit page in code and binds it to a ProfileEditVM: the photo with either an
 * upload/remove button or a source label, the profile fields, login fields shown only when
 * HasLoginInfo holds, and a save command. Closing the page is left to OnCloseClicked's subscriber.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalbeZo.Bases;
using JalbeZo.Controls;
using Plugin.SimpleAudioPlayer;
using Ixlevel.Forms.Controls;
using Ixlevel.Forms.Extensions;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileEditPage : JalbeZo.Bases.BaseContentPage
    {
        public ProfileEditPage()
        {
            InitializeComponent();
            // Set after InitializeComponent so the XAML bindings resolve against this view model.
            BindingContext = new ProfileEditVM(this);
        }

        /// <summary>
        /// Carries no arguments, so a subscriber decides how the page is closed.
        /// </summary>
        public event Action OnCloseClicked;
        public void Close_Clicked(object sender, EventArgs args)
        {
            // With no subscriber the tap does nothing; the page never closes itself.
            OnCloseClicked?.Invoke();
        }

        /// <summary>
        /// Builds the page in code; HasLoginInfo hides both login header and frame,
        /// IsPhotoUploadPossible toggles source label versus remove button.
        /// </summary>
        private void InitializeComponent()
        {
            var translationConverter = new Ixlevel.Forms.Converters.TranslationConverter();
            var photoConverter = new Ixlevel.Forms.Converters.PhotoConverter();
            var inverseBoolConverter = new JalbeZo.Converters.InverseBoolConverter();

            Resources = new ResourceDictionary
            {
                { "UrlConverter", new JalbeZo.Converters.UrlConverter() },
                { "PhotoConverter", photoConverter },
                { "GameConverter", new Ixlevel.Forms.Converters.GameConverter() },
                { "GameGroupConverter", new Ixlevel.Forms.Converters.GameGroupConverter() },
                { "IsEmptyOrZeroConverter", new JalbeZo.Converters.IsEmptyOrZeroConverter() },
                { "InverseBoolConverter", inverseBoolConverter },
                { "TranslationConverter", translationConverter },
            };

            Binding Translated(string localizationId) =>
                new Binding(".", converter: translationConverter, converterParameter: localizationId);

            Style DeviceStyleFor(string key) =>
                ((IMarkupExtension<Style>)new DeviceStyle { Key = key }).ProvideValue(null);

            qLabel CreateSectionHeader(string localizationId, Thickness padding)
            {
                var header = new qLabel
                {
                    TextColor = Color.FromHex("#888888"),
                    Padding = padding,
                    Style = DeviceStyleFor("Label"),
                };
                header.SetValue(qLabel.LocalizationIdProperty, localizationId);
                return header;
            }

            Frame CreateSectionFrame(Thickness padding, View content) => new Frame
            {
                BackgroundColor = Color.FromHex("#444444"),
                Margin = new Thickness(0),
                Padding = padding,
                CornerRadius = 0,
                HasShadow = false,
                Content = content,
            };

            StackLayout CreateSectionStack() => new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
            };

            StackLayout CreateFormRow(View label, View input) => new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { label, input },
            };

            qLabel CreateFieldLabel(string localizationId, TextAlignment verticalAlignment, bool useLabelStyle)
            {
                var label = new qLabel { TextColor = Color.LightGray };
                if (useLabelStyle)
                    label.Style = DeviceStyleFor("Label");
                label.SetValue(qLabel.LocalizationIdProperty, localizationId);
                label.VerticalTextAlignment = verticalAlignment;
                label.SetDynamicResource(VisualElement.WidthRequestProperty, "FormsLeftWidth");
                return label;
            }

            Entry CreateProfileEntry(string path, string placeholderId)
            {
                var entry = new Entry
                {
                    IsSpellCheckEnabled = false,
                    IsTextPredictionEnabled = false,
                    Style = DeviceStyleFor("Entry"),
                };
                entry.SetBinding(Entry.TextProperty, path);
                entry.SetDynamicResource(VisualElement.WidthRequestProperty, "FormsRightWidth");
                entry.SetBinding(Entry.PlaceholderProperty, Translated(placeholderId));
                return entry;
            }

            Entry CreateLoginEntry(string path, string placeholderId)
            {
                var entry = new Entry
                {
                    BackgroundColor = Color.DimGray,
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    PlaceholderColor = Color.FromHex("#444444"),
                    VerticalOptions = LayoutOptions.Start,
                };
                entry.SetBinding(Entry.TextProperty, path);
                entry.SetDynamicResource(VisualElement.WidthRequestProperty, "FormsRightWidth");
                entry.SetBinding(Entry.PlaceholderProperty, Translated(placeholderId));
                return entry;
            }

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
            BackgroundImageSource = "Linen";

            var titleView = new JalbeZo.Controls.Title { HasBackButton = true };
            titleView.SetBinding(JalbeZo.Controls.Title.TitleTextProperty, Translated("PageProfileEditTitle"));
            NavigationPage.SetTitleView(this, titleView);

            // Photo
            var avatar = new qAvatar();
            avatar.SetValue(qAvatar.AvatarSizeProperty, AvatarSizeEnum.AvatarLarge);
            avatar.SetDynamicResource(qAvatar.CornerRadiusProperty, "AvatarRounding");
            avatar.SetBinding(qAvatar.SourceProperty, new Binding("Photo", converter: photoConverter, converterParameter: "ProfileLarge"));
            avatar.SetBinding(qAvatar.AvatarTextAccessabilityProperty, new Binding("Name"));

            var photoSourceLabel = new qLabel
            {
                Padding = new Thickness(0, 5),
                HorizontalOptions = LayoutOptions.Center,
            };
            photoSourceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPhotoUploadPossible", converter: inverseBoolConverter));
            photoSourceLabel.SetDynamicResource(Label.FontSizeProperty, "FontSizeSmall");
            photoSourceLabel.SetValue(qLabel.LocalizationIdProperty, "PhotoFromFacebook");

            var uploadRemoveButton = new qButton { Margin = new Thickness(0, 5, 0, 0) };
            uploadRemoveButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPhotoUploadPossible"));
            uploadRemoveButton.SetBinding(Button.CommandProperty, new Binding("CmdUploadRemove"));
            uploadRemoveButton.Style = (Style)Application.Current.Resources["ButtonLink"];
            uploadRemoveButton.SetValue(qButton.LocalizationIdProperty, "UploadRemove");

            var photoStack = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Children = { avatar, photoSourceLabel, uploadRemoveButton },
            };

            // About the profile
            var aboutHeader = CreateSectionHeader("PageAboutProfile", new Thickness(20, 10, 0, 10));

            var nameEntry = CreateProfileEntry("Name", "ProfileNamePlaceholder");

            var locationEntry = CreateProfileEntry("Location", "ProfileLocationPlaceholder");
            locationEntry.HorizontalOptions = LayoutOptions.FillAndExpand;

            var descriptionEditor = new Editor
            {
                AutoSize = EditorAutoSizeOption.Disabled,
                HeightRequest = 75,
                HorizontalOptions = LayoutOptions.End,
                IsSpellCheckEnabled = false,
                IsTextPredictionEnabled = false,
                Style = DeviceStyleFor("Entry"),
            };
            descriptionEditor.SetBinding(Editor.TextProperty, "Description");
            descriptionEditor.SetDynamicResource(VisualElement.WidthRequestProperty, "FormsRightWidth");
            descriptionEditor.SetBinding(Editor.PlaceholderProperty, Translated("ProfileDescriptionPlaceholder"));

            var aboutStack = CreateSectionStack();
            aboutStack.Children.Add(CreateFormRow(CreateFieldLabel("ProfileName", TextAlignment.Center, true), nameEntry));
            aboutStack.Children.Add(CreateFormRow(CreateFieldLabel("ProfileLocation", TextAlignment.Center, true), locationEntry));
            aboutStack.Children.Add(CreateFormRow(CreateFieldLabel("ProfileDescription", TextAlignment.Start, true), descriptionEditor));

            var aboutFrame = CreateSectionFrame(new Thickness(20, 20, 20, 10), aboutStack);

            // Login information
            var loginHeader = CreateSectionHeader("LoginInformation", new Thickness(20, 10, 0, 10));
            loginHeader.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasLoginInfo"));

            var passwordEntry = CreateLoginEntry("Password", "PasswordPlaceholder");
            passwordEntry.IsPassword = true;

            var passwordRepeatEntry = CreateLoginEntry("PasswordRepeat", "PasswordRepeatPlaceholder");
            passwordRepeatEntry.IsPassword = true;

            var emailEntry = CreateLoginEntry("Email", "EmailEnter");
            emailEntry.Keyboard = Keyboard.Email;

            var loginStack = CreateSectionStack();
            loginStack.Children.Add(CreateFormRow(CreateFieldLabel("Username", TextAlignment.Center, false), CreateLoginEntry("Username", "UsernamePlaceholder")));
            loginStack.Children.Add(CreateFormRow(CreateFieldLabel("Password", TextAlignment.Center, false), passwordEntry));
            loginStack.Children.Add(CreateFormRow(CreateFieldLabel("PasswordRepeat", TextAlignment.Center, false), passwordRepeatEntry));
            loginStack.Children.Add(CreateFormRow(CreateFieldLabel("Email", TextAlignment.Center, false), emailEntry));

            var loginFrame = CreateSectionFrame(new Thickness(20, 20, 20, 10), loginStack);
            loginFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasLoginInfo"));

            // Save
            var saveButton = new qButton();
            saveButton.SetBinding(Button.CommandProperty, new Binding("CmdUpdateProfile"));
            saveButton.Style = DeviceStyleFor("Button");
            saveButton.SetValue(qButton.LocalizationIdProperty, "ProfileSave");

            var saveStack = CreateSectionStack();
            saveStack.Children.Add(saveButton);

            var saveFrame = CreateSectionFrame(new Thickness(20), saveStack);

            // Why a profile
            var whyHeader = CreateSectionHeader("ProfileEditWhyHeader", new Thickness(20, 20, 0, 5));

            var whyDescription = new qLabel
            {
                TextColor = Color.LightGray,
                Style = DeviceStyleFor("Label"),
            };
            whyDescription.SetValue(qLabel.LocalizationIdProperty, "ProfileEditWhyDescription");

            var whyFrame = CreateSectionFrame(new Thickness(20, 10, 20, 10), whyDescription);

            var mainStack = new StackLayout
            {
                Padding = new Thickness(0),
                Children =
                {
                    photoStack,
                    aboutHeader,
                    aboutFrame,
                    loginHeader,
                    loginFrame,
                    saveFrame,
                    whyHeader,
                    whyFrame,
                },
            };
            Grid.SetRow(mainStack, 0);
            Grid.SetColumn(mainStack, 0);

            var keyboardView = new KeyboardView();
            keyboardView.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } });
            keyboardView.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollection { new RowDefinition { Height = GridLength.Star } });
            keyboardView.Children.Add(mainStack);

            Content = new ScrollView { Content = keyboardView };
        }
    }
}
