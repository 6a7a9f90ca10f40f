/*
 * Builds an in-app diagnostics page that shows the user's account, server connection, device,
 * language and debug log values, along with buttons for language, preferences and social logins.
 * The constructor creates an AboutVM2 view model, makes it the page's BindingContext, and only
 * then calls Build, which assembles the entire visual tree in code. Most value labels are bound by
 * property path through the Bind helper, so they read from that view model. The buttons take their
 * commands straight from the same view model instance. Close_Clicked passes a close request on to
 * whoever subscribes to OnCloseClicked.
 */
using System.Runtime.CompilerServices;
using Ixlevel.Forms.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http.Headers;
using System.Diagnostics;
using JalbeZo;
using JalbeZo.Helpers;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage2 : ContentPage
    {
        /// <summary>
        /// View model created once in the constructor and used in two ways: as the BindingContext
        /// for path bindings, and as a direct source of command objects that Build reads. It must
        /// be non-null before Build runs, or reading ctx.CmdForceLanguage throws.
        /// </summary>
        AboutVM2 ctx;
		public AboutPage2()
		{
			// Loads the XAML half of this partial class. Build assigns Content afterwards, so any
			// Content the XAML sets is replaced by the tree built in code.
			InitializeComponent();
 			
			// The view model construction is bracketed by a Start and a Stop call on
			// Timing.Current that use the same key string, and the Build step below uses the same
			// pattern. If one key is renamed, the other call of its pair must be renamed too.
			Timing.Current.Start("AboutVM2Create");
			// The view model receives this page instance, so it is created after
			// InitializeComponent and before any Bind call that relies on it.
			ctx = new AboutVM2(this);
			// This is set before Build adds any children. Elements added to the tree later inherit
			// the page's BindingContext, so every path passed to Bind, such as "UserId", is
			// resolved against ctx.
			BindingContext = ctx;
			Timing.Current.Stop("AboutVM2Create");

			// Times only the building of the visual tree. View model creation was already timed
			// above under its own key.
			Timing.Current.Start("AboutVM2Build");
			// Initial page design...
			Build();
			Timing.Current.Stop("AboutVM2Build");
		}

		/// <summary>
		/// Builds the page as one nested object initializer and puts it in Content. Each data row
		/// is a horizontal StackLayout holding a white caption and a gray value label, and 0.5-high
		/// BoxViews separate the rows. Button commands are copied from ctx when the page is built
		/// rather than bound. If a command property on ctx is later assigned a new object, the
		/// buttons keep the old one. The bottom rows show the game version, bound to "GameVersion",
		/// followed by fixed text labels.
		/// </summary>
		void Build()
		{
			// The root Grid holds a single ScrollView, so the whole list scrolls as one surface
			// rather than section by section.
			this.Content =
						new Grid
						{
							Children = {							
								// main toplevle ScrollView with Grid
								new ScrollView
								{
									// The outer stack has zero padding. The stack inside it sets
									// HeightRequest to 2500, so its requested height is fixed no
									// matter how many rows it holds.
									Content = new StackLayout
									{
										Padding = 0,
										Children =
										{
											new Label() { TextColor=Color.Black, Text="About page, bindings"},
											// AboutData
											new StackLayout
											{
												Orientation=StackOrientation.Vertical,
												HeightRequest=2500,
												Children =
												{
													// AboutData - Left side											
													new StackLayout
													{
														// This first block has a qLabel and a gray Label.
														// Neither has Text or a binding set here, so this
														// code gives them no content.
														Children = {
														// Userid Cell
														new StackLayout { 
														// Thickness takes left, top, right and bottom in
														// that order. The value 10,0,10,0 indents the row by
														// 10 on both sides and adds no vertical space.
														Padding = new Thickness(10,0,10,0),
														Orientation=StackOrientation.Horizontal,
														Children = {
															new qLabel() { TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand, WidthRequest=150},
															new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End },
														} },
														}
													},

													// AboutData - server stuff
													new qLabel() { TextColor = Color.FromHex("#888888"), Padding = new Thickness(20, 0, 0, 0) },

													// AboutData - Right side
													new StackLayout
													{
														Children = {
														new StackLayout
														{
															// Account rows bound to UserId, UserName,
															// UserProvider and UserProviderId. Each separator
															// margin of 10,10,0,10 indents the line by 10 on the
															// left, keeps it flush on the right, and adds 10
															// above and below.
															Children = {
																//  User Id            
																new StackLayout { 
																	// The caption uses StartAndExpand, so it takes the
																	// spare width and pushes the End-aligned value label
																	// to the right edge. A long value can therefore
																	// squeeze the caption.
																	Padding = new Thickness(10,0,10,0),
																	Orientation=StackOrientation.Horizontal,
																	Children = {
																		new Label() { Text="User Id", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																		Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "UserId"),
																	}
																},
																new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },

																//  Name
																new StackLayout { 
																	Padding = new Thickness(10,0,10,0),
																	Orientation=StackOrientation.Horizontal,
																	Children = {
																		new Label() { Text="Name", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																		Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "UserName"),
																	}
																},
																new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },

																//  Provider
																new StackLayout { 
																	Padding = new Thickness(10,0,10,0),
																	Orientation=StackOrientation.Horizontal,
																	Children = {
																		new Label() { Text="Provider", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																		Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "UserProvider"),
																	}
																},																

																//  ProviderId
																new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },
																new StackLayout { 
																	Padding = new Thickness(10,0,10,0),
																	Orientation=StackOrientation.Horizontal,
																	Children = {
																		new Label() { Text="Provider Id", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																		Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "UserProviderId"),
																	}
																},																
															}
														},
														}
													},
														
													// Sever address
													new qLabel() { TextColor = Color.FromHex("#888888"), Padding = new Thickness(20, 0, 0, 0) },
													new StackLayout
													{
														Children = {
														new StackLayout
														{
															// Server rows bound to GameServer and
															// GameServerState. Label.Text bindings are one-way
															// by default, so these values refresh on screen only
															// when the view model raises property-change
															// notifications for them.
															Children = {
																// Server address
																new StackLayout { 
																	Padding = new Thickness(10,0,10,0),
																	Orientation=StackOrientation.Horizontal,
																	Children = {
																		new Label() { Text="Server address", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																		Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "GameServer"),
																	}
																},
															}
														},
														new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },

														new StackLayout
														{
															Children = {
																// Connectionstate
																new StackLayout { 
																		// This row's padding and layout match the other
																		// rows. Its properties are simply indented one level
																		// deeper inside the initializer.
																		Padding = new Thickness(10,0,10,0),
																		Orientation=StackOrientation.Horizontal,
																		Children = {
																			new Label() { Text="Connection state", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																			Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "GameServerState"),
																		}
																	},
															}
														},
														}
													},

													// Device info
													new StackLayout
													{
														Children = {
														// header line
														new Label() { Text="Device information", TextColor = Color.FromHex("#888888"), Padding = new Thickness(20, 0, 0, 0) },
														new StackLayout
														{
															Children = {
															new StackLayout
															{
															// The device rows bind to paths that do not always
															// match their captions. "DevicePPI" shows
															// DeviceSize, "DeviceType" shows IsSmallDevice, and
															// "AppLanguage" shows Language, so rename paths by
															// their binding and not by the caption. The
															// DeviceDensity value label has no binding. All four
															// language buttons share CmdForceLanguage and differ
															// only in CommandParameter, which is "da", "en" or
															// "ru". The "None" button sets no parameter, so it
															// passes null. The Clear button runs CmdClearPrefs
															// and "Revoke all" runs CmdRevokeAll, both with no
															// parameter.
															Children = {
															// device
															new StackLayout
															{
																// Row layout used by every device row: the same
																// padding and horizontal orientation, with the
																// caption expanding and the value aligned to the
																// end.
																Padding = new Thickness(10,0,10,0),
																Orientation=StackOrientation.Horizontal,
																Children = {
																	new Label() { Text="Device", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																	Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "Device"),
																}
															},
															new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },

															// DevicePPI
															new StackLayout
															{
																Padding = new Thickness(10,0,10,0),
																Orientation=StackOrientation.Horizontal,
																Children = {
																	new Label() { Text="DevicePPI", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																	Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "DeviceSize"),
																}
															},
															new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },

															// DeviceDensity
															new StackLayout
															{
																Padding = new Thickness(10,0,10,0),
																Orientation=StackOrientation.Horizontal,
																Children = {
																	new Label() { Text="DeviceDensity", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																	new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End},
																}
															},
															new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },

															// DevicePixels
															new StackLayout
															{
																Padding = new Thickness(10,0,10,0),
																Orientation=StackOrientation.Horizontal,
																Children = {
																	new Label() { Text="DevicePixels", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																	Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "DevicePixels"),
																}
															},
															new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },

															// DeviceType
															new StackLayout
															{
																Padding = new Thickness(10,0,10,0),
																Orientation=StackOrientation.Horizontal,
																Children = {
																	new Label() { Text="DeviceType", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																	Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "IsSmallDevice"),
																}
															},
															new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },

															// IsDeviceNoAds
															new StackLayout
															{
																Padding = new Thickness(10,0,10,0),
																Orientation=StackOrientation.Horizontal,
																Children = {
																	new Label() { Text="IsDeviceNoAds", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																	Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "DeviceNoAds"),
																}
															},
															new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },

															// DeviceUdid
															new StackLayout
															{
																Padding = new Thickness(10,0,10,0),
																Orientation=StackOrientation.Horizontal,
																Children = {
																	new Label() { Text="DeviceUdid", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																	Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "DeviceUdid"),
																}
															},
															new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },

															// PushToken
															new StackLayout
															{
																Padding = new Thickness(10,0,10,0),
																Orientation=StackOrientation.Horizontal,
																Children = {
																	new Label() { Text="PushToken", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																	Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "PushToken"),
																}
															},
															new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },

															// AppLanguage
															new StackLayout
															{
																Padding = new Thickness(10,0,10,0),
																Orientation=StackOrientation.Horizontal,
																Children = {
																	new Label() { Text="AppLanguage", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																	Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "Language"),
																}
															},
															new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },
															
															// LanguageCode
															new StackLayout
															{
																Padding = new Thickness(10,0,10,0),
																Orientation=StackOrientation.Horizontal,
																Children = {
																	new Label() { Text="LanguageCode", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																	Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "LanguageCode"),
																}
															},
															new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },

															// CountryCode
															new StackLayout
															{
																Padding = new Thickness(10,0,10,0),
																Orientation=StackOrientation.Horizontal,
																Children = {
																	new Label() { Text="CountryCode", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																	Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "CountryCode"),
																}
															},
															new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },	

															// Culture
															new StackLayout
															{
																Padding = new Thickness(10,0,10,0),
																Orientation=StackOrientation.Horizontal,
																Children = {
																	new Label() { Text="Culture", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																	Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "Culture"),
																}
															},
															new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },	

															// Force language
															new StackLayout
															{
																Padding = new Thickness(10,0,10,0),
																Orientation=StackOrientation.Horizontal,
																Children = {
																	new Label() { Text="Forced language", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																	new Button() { WidthRequest=60,Text="None", Command = ctx.CmdForceLanguage, Margin=new Thickness(0,0,5,0), Padding=new Thickness(5,0,5,0)},
																	new Button() { WidthRequest=50,Text="da", Command = ctx.CmdForceLanguage, Margin=new Thickness(0,0,5,0), CommandParameter="da"},
																	new Button() { WidthRequest=50,Text="en", Command = ctx.CmdForceLanguage, Margin=new Thickness(0,0,5,0), CommandParameter="en"},
																	new Button() { WidthRequest=50,Text="ru", Command = ctx.CmdForceLanguage, Margin=new Thickness(0,0,5,0), CommandParameter="ru"},
																}
															},
															new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },														

															// Clear Prefs
															new StackLayout
															{
																Padding = new Thickness(10,0,10,0),
																Orientation=StackOrientation.Horizontal,
																Children = {
																	new Label() { Text="Clear prefs ?", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																	new Button() { WidthRequest=60,Text="Clear", Command = ctx.CmdClearPrefs,
																		Margin=new Thickness(0,0,5,0), 
																		Padding=new Thickness(5,0,5,0),
																		},
																}
															},
															}
															},
															}
														},

														// Social logins
														new Label() { Text="Social logins", TextColor = Color.FromHex("#888888"), Padding = new Thickness(20, 0, 0, 0) },
														new StackLayout
														{
															Children = {
															Bind(new Label() { TextColor = Color.White }, "SocialStatus"),

															new Button() { Text="Revoke all", Command = ctx.CmdRevokeAll }
															}
														},

														// Debugger
														new Label() { Text="Debugger", TextColor = Color.FromHex("#888888"), Padding = new Thickness(20, 0, 0, 0) },
														new StackLayout
														{
															Children = {
															new StackLayout
															{
																// The Debugger section binds the current log line
																// value to DebugLogLines. The "Show loglines" row
																// after it shows a glyph looked up from
																// Application.Current.Resources under
																// "StringIconDisclosure" in the FontAwesome font.
																// That lookup happens while Build runs, so the
																// application and that string resource must already
																// exist when the page is constructed.
																Children = {
																// Current loglines
																new StackLayout
																{
																	// Horizontal padding only, matching the other value
																	// rows so the captions line up in one column.
																	Padding = new Thickness(10,0,10,0),
																	Orientation=StackOrientation.Horizontal,
																	Children = {
																		new Label() { Text="Current loglines", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																		Bind(new Label() { TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End}, "DebugLogLines"),
																	}
																},
																}
															},
															new BoxView { HeightRequest = 0.5, Margin=new Thickness(10,10,0,10) },

															// Show loglines
															new StackLayout
															{
																Padding = new Thickness(10,0,10,0),
																Orientation=StackOrientation.Horizontal,
																Children = {
																	new Label() { Text="Show loglines", TextColor = Color.White, HorizontalOptions = LayoutOptions.StartAndExpand},
																	new Label() { Text=(string)Application.Current.Resources["StringIconDisclosure"], FontFamily="FontAwesome", TextColor = Color.FromHex("#888888"), HorizontalOptions = LayoutOptions.End, },
																}
															},
															}
														},
														}
													},

													// version info
													Bind(new Label(){ HorizontalOptions = LayoutOptions.Center, TextColor = Color.FromHex("#888888") }, "GameVersion") ,
													new Label(){ HorizontalOptions = LayoutOptions.Center, Text = "Exampleroad 1 - 0000 Sampletown", TextColor = Color.FromHex("#888888") } ,
													new Label(){ HorizontalOptions = LayoutOptions.Center, Text = "CVR : 00000000", TextColor = Color.FromHex("#888888") } ,
													new BoxView() { HeightRequest = 0.5, Margin=new Thickness(20) },
												}
											},
										},
									}
								},
							}
						};
		}

		/// <summary>
		/// Raised only by Close_Clicked in this code, and always with an empty string as its
		/// argument.
		/// </summary>
		public event Action<string> OnCloseClicked;

		/// <summary>
		/// Binds the label's text to the view model property at path and returns the label, so
		/// the tree built above can bind its value labels in place.
		/// </summary>
		static Label Bind(Label label, string path)
		{
			// No source is given, so the path is resolved against whatever BindingContext the
			// label inherits once it is added to the tree. Here that is ctx, which the constructor
			// assigns to the page.
			label.SetBinding(Label.TextProperty, path);
			// Returns the same label so a call can sit directly inside a Children collection
			// initializer.
			return label;
		}

		/// <summary>
		/// The handler uses the standard sender and EventArgs signature, so it can be attached to
		/// any EventHandler event, such as a button's Clicked.
		/// </summary>
		void Close_Clicked(object sender, EventArgs args)
		{
			// The null-conditional call means a click with no subscribers does nothing and does
			// not throw.
			OnCloseClicked?.Invoke("");
		}
	}
}
