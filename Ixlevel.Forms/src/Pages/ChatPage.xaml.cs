/*
 * Code-behind for a chat page that binds a ChatVM built from this page and a game. It forwards the
 * chat list's size changes as OnChatSizeChanged and raises a throttled OnChatIsTyping while text
 * is entered. ScrollTo brings a given line into view after a short delay. Closing pops the page
 * off navigation.
 */
using System;
using JalbeZo;
using JalbeZo.Controls;
using JalbeZo.Bases;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalbeZo.Helpers;
using IxlevelShared;

namespace Ixlevel.Forms.Pages
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ChatPage : BaseContentPage
  {
    public event Action OnChatSizeChanged;
    public event Action OnChatIsTyping;

    /// <summary>
    /// Starts a day in the past so the first non-empty keystroke always raises OnChatIsTyping.
    /// </summary>
    public DateTime LastKeyboardPressedSent = DateTime.Now.AddDays(-1);
    private int isTypingTimeout = 10;

    public ChatPage(bssGame game)
    {
      InitializeComponent();

      BindingContext = new ChatVM(this, game);

      lvChat.SizeChanged += LvChat_SizeChanged;
      lvChat.MeasureInvalidated += LvChat_MeasureInvalidated;

      // The chat is pushed on the navigation stack; the title's close button (ChatVM.CmdRight) pops it.
      OnCloseClicked += async () => await Navigation.PopAsync();
    }

    void LvChat_MeasureInvalidated(object sender, EventArgs e)
    {
    }

    void LvChat_SizeChanged(object sender, EventArgs e)
    {
      OnChatSizeChanged?.Invoke();
    }


    private void lvChat_Scrolled(object sender, ScrolledEventArgs e)
    {
    }


    public void ScrollTo(bssChatLine chatLine, bool animated)
    {
      // Runs once, because the callback returns false: it logs after 25 ms, then scrolls on the
      // main thread.
      Device.StartTimer(TimeSpan.FromMilliseconds(25), () =>
      {
        Log.Current.WriteLine("ScrollTo(" + animated.ToString() + ") : " + chatLine.MessageId.ToString() + " (" + chatLine.Created.ToString() + ") = " + chatLine.Message);
        Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
        {
          lvChat.ScrollTo(chatLine, ScrollToPosition.MakeVisible, animated);
        });
        return false;
      });
    }

    private void EntryText_TextChanged(object sender, TextChangedEventArgs e)
    {
      try
      {
        // Clearing the entry to empty text never signals typing.
        if (!e.NewTextValue.Equals(""))
        {
          var diff = DateTime.Now - LastKeyboardPressedSent;
          // With a timeout of 10 the event fires at most every 8 seconds; keys at 0s, 5s and 9s
          // raise it at 0s and 9s only.
          if (diff.TotalSeconds >= isTypingTimeout - 2)
          {
            LastKeyboardPressedSent = DateTime.Now;
            OnChatIsTyping?.Invoke();
          }
        }
      }
      catch (Exception ex)
      {
        Log.Current.Exception(ex);
      }

    }
  }
}
