/*
 * Shows one quiz question as a modal popup card with four answer labels in a 2x2 grid, in a
 * shuffled order that is saved with the question, plus a countdown and a lifeline. The constructor
 * fixes the layout, shows the start time and starts the timers. Each second a tick updates the
 * time and, for game type 2, a score that shrinks with the time left, and reports both through
 * OnTimerTick. The first answer or the timeout reaching zero sets IsAnswered, reports once through
 * OnAnswerClicked and closes the card, and IsAnswered also stops the countdown. Using the lifeline
 * sends a TokenAdd package whose reply sets the user's token count.
 */
using JalbeZo.Helpers;
using Newtonsoft.Json;
using IxlevelShared;
using Ixlevel.Forms.Helpers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Templates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupGameCard : Rg.Plugins.Popup.Pages.PopupPage
	{
		public bool UseModalBackground { set; get; } = true;

		int GameTypeId;
		int QuestionTimeout;
		/// <summary>
		/// Set once the card is settled, by an answer, the timeout or leaving for the shop; it
		/// blocks later answers and makes the countdown stop at its next tick.
		/// </summary>
		bool IsAnswered;

		/// <summary>
		/// Receives the question, the answer number 1–4 (0 when time ran out) and the score, which
		/// is 0 on timeout.
		/// </summary>
		public Action<bssGameQuestion, int, int> OnAnswerClicked;
		/// <summary>
		/// Receives the remaining time as mm:ss text and the score for the current game type as
		/// text.
		/// </summary>
		public Action<string, string> OnTimerTick;
		/// <summary>
		/// Starts at Question.Point cut to int; only game type 2 lowers it as time passes.
		/// </summary>
		public int CountdownScore;
		bssGameQuestion Question { set; get; }

		public PopupGameCard(string gameCardTitle, bssGameQuestion gameQuestion, int gameTypeId, int questionTimeout, int multiplier)
		{
			InitializeComponent();

			Question = gameQuestion;

			GameTypeId = gameTypeId;
			QuestionTimeout = questionTimeout;
			// With VoiceOver the time is 1.5 times longer, rounded by Convert: 20 s becomes 30 s,
			// and 15 s gives 22.5, which rounds to even, 22.
			if (UtilIxlevel.Current.IsVoiceOver) QuestionTimeout=Convert.ToInt32(QuestionTimeout*1.5f);

			GameCardDebug.IsVisible=false;

			LabelTitle.Text = gameCardTitle;
			LabelQuestion.Text = Question.Question.Question;
			ButtonAnswer1.Text = Question.Question.Answer1;
			ButtonAnswer2.Text = Question.Question.Answer2;
			ButtonAnswer3.Text = Question.Question.Answer3;
			ButtonAnswer4.Text = Question.Question.Answer4;

			IsAnswered = false;

			// Generates questions that sort
			string questionSortOrder = (Question.QuestionSortOrder ?? "");
			int atPosition1;
			int atPosition2;
			int atPosition3;
			int atPosition4;

			// An empty order gets a fresh random one, written back to the question so a card
			// rebuilt from a stored game shows the same layout; a stored order must hold four
			// comma-separated integers.
			if (questionSortOrder.Equals(""))
			{
				// Question is freshly downloaded (init new sorting)
				Random random = new Random();
				// Each draw repeats until it differs from the earlier ones, so the four values
				// form a permutation of 0–3.
				atPosition1 = random.Next(0, 4); do { atPosition2 = random.Next(0, 4); } while (atPosition2==atPosition1);
				do { atPosition3 = random.Next(0, 4); } while (atPosition3==atPosition1 || atPosition3==atPosition2);
				do { atPosition4 = random.Next(0, 4); } while (atPosition4==atPosition1 || atPosition4==atPosition2 || atPosition4==atPosition3);
 
				Question.QuestionSortOrder=atPosition1.ToString()+","+atPosition2.ToString()+","+atPosition3.ToString()+","+atPosition4.ToString();
			}
			else
			{
				// Use sorting from stored game
				atPosition1 = System.Convert.ToInt32(questionSortOrder.Split(',')[0]);
				atPosition2 = System.Convert.ToInt32(questionSortOrder.Split(',')[1]);
				atPosition3 = System.Convert.ToInt32(questionSortOrder.Split(',')[2]);
				atPosition4 = System.Convert.ToInt32(questionSortOrder.Split(',')[3]);
			}

			// Inserts the buttons
			Image pencilAnswer1 = (Image)ButtonsGrid.FindByName("PencilAnswer1");
			Image pencilAnswer2 = (Image)ButtonsGrid.FindByName("PencilAnswer2");
			Image pencilAnswer3 = (Image)ButtonsGrid.FindByName("PencilAnswer3");
			Image pencilAnswer4 = (Image)ButtonsGrid.FindByName("PencilAnswer4");

			// Both the pencil images and the answer labels are taken out of the grid so they can
			// be re-added in the cells the order picks.
			ButtonsGrid.Children.Remove(pencilAnswer1);
			ButtonsGrid.Children.Remove(pencilAnswer2);
			ButtonsGrid.Children.Remove(pencilAnswer3);
			ButtonsGrid.Children.Remove(pencilAnswer4);

			Label buttonAnswer1 = (Label)ButtonsGrid.FindByName("ButtonAnswer1");
			Label buttonAnswer2 = (Label)ButtonsGrid.FindByName("ButtonAnswer2");
			Label buttonAnswer3 = (Label)ButtonsGrid.FindByName("ButtonAnswer3");
			Label buttonAnswer4 = (Label)ButtonsGrid.FindByName("ButtonAnswer4");

			ButtonsGrid.Children.Remove(buttonAnswer1);
			ButtonsGrid.Children.Remove(buttonAnswer2);
			ButtonsGrid.Children.Remove(buttonAnswer3);
			ButtonsGrid.Children.Remove(buttonAnswer4);

			// atPositionN fills cell N: 1 is column 0 row 0, 2 is column 1 row 0, 3 is column 0
			// row 1 and 4 is column 1 row 1. A value of 0, 1 or 2 selects answer 1, 2 or 3, and
			// any other value selects answer 4. For the order "2,0,3,1" the top row shows answers
			// 3 and 1 and the bottom row answers 4 and 2.
			ButtonsGrid.Children.Add(atPosition1==2 ? pencilAnswer3 : atPosition1==1 ? pencilAnswer2 : atPosition1==0 ? pencilAnswer1 : pencilAnswer4, 0, 0);
			ButtonsGrid.Children.Add(atPosition2==2 ? pencilAnswer3 : atPosition2==1 ? pencilAnswer2 : atPosition2==0 ? pencilAnswer1 : pencilAnswer4, 1, 0);
			ButtonsGrid.Children.Add(atPosition3==2 ? pencilAnswer3 : atPosition3==1 ? pencilAnswer2 : atPosition3==0 ? pencilAnswer1 : pencilAnswer4, 0, 1);
			ButtonsGrid.Children.Add(atPosition4==2 ? pencilAnswer3 : atPosition4==1 ? pencilAnswer2 : atPosition4==0 ? pencilAnswer1 : pencilAnswer4, 1, 1);

			// Labels are added after the pencils, so each comes later in its cell and is drawn
			// above its image.
			ButtonsGrid.Children.Add(atPosition1==2 ? buttonAnswer3 : atPosition1==1 ? buttonAnswer2 : atPosition1==0 ? buttonAnswer1 : buttonAnswer4, 0, 0);
			ButtonsGrid.Children.Add(atPosition2==2 ? buttonAnswer3 : atPosition2==1 ? buttonAnswer2 : atPosition2==0 ? buttonAnswer1 : buttonAnswer4, 1, 0);
			ButtonsGrid.Children.Add(atPosition3==2 ? buttonAnswer3 : atPosition3==1 ? buttonAnswer2 : atPosition3==0 ? buttonAnswer1 : buttonAnswer4, 0, 1);
			ButtonsGrid.Children.Add(atPosition4==2 ? buttonAnswer3 : atPosition4==1 ? buttonAnswer2 : atPosition4==0 ? buttonAnswer1 : buttonAnswer4, 1, 1);

			// Displays the button layout in the log
			try
			{
				// Any error while building this text is swallowed, so logging cannot stop the card
				// from opening.
				Log.Current.WriteLine("PopupGameCard('"+LabelTitle.Text+"', '"+LabelQuestion.Text+"', (correct: "+Question.Question.CorrectAnswer.ToString()+"), '"+buttonAnswer1.Text+" ("+buttonAnswer1.IsVisible+", 1)', '"+buttonAnswer2.Text+" ("+buttonAnswer2.IsVisible+", 2)', '"+buttonAnswer3.Text+" ("+buttonAnswer3.IsVisible+", 3)', '"+buttonAnswer4.Text+" ("+buttonAnswer4.IsVisible+", 4)')");
			}
			catch (Exception) {}

			// Sets the question timeout ui
			TimeSpan timeSpan = new TimeSpan(0, 0, QuestionTimeout);
			// Only the minutes and seconds parts are shown, so 90 s reads "01:30".
			QuestionTimeoutUI.Text = timeSpan.Minutes.ToString().PadLeft(2, '0')+":"+timeSpan.Seconds.ToString().PadLeft(2, '0');

			// Starts the timer
			int questionTimeoutOriginal=QuestionTimeout;
			// questionTimeoutOriginal was just copied from QuestionTimeout, so the ratio is 1 and
			// the starting score equals Question.Point cut to int.
			CountdownScore=(int)(Question.Point*((double)(QuestionTimeout)/(double)(questionTimeoutOriginal)));

			// The timer keeps running while the lambda returns true; the lambda uses the
			// constructor's gameTypeId and multiplier, not the fields.
			Device.StartTimer(new TimeSpan(0, 0, 1), () =>
			{
				QuestionTimeout--;
				TimeSpan timeSpan = new TimeSpan(0, 0, QuestionTimeout);
				QuestionTimeoutUI.Text = timeSpan.Minutes.ToString().PadLeft(2, '0')+":"+timeSpan.Seconds.ToString().PadLeft(2, '0');
				
				if (gameTypeId==2)
				{
					// The score falls in step with the time left and is truncated: with Point 100
					// and 30 s, 29 s left gives 96 and 15 s left gives 50.
					CountdownScore=(int)(Question.Point*((double)(QuestionTimeout)/(double)(questionTimeoutOriginal)));
					Log.Current.WriteLine("Timeout : "+QuestionTimeoutUI.Text+" (Score: "+CountdownScore.ToString()+" x "+multiplier.ToString()+")");
				}
				else
				{
				  Log.Current.WriteLine("Timeout : "+QuestionTimeoutUI.Text);
				}

				string scoreString="";
				// Game type 1 reports the full points times the multiplier; any type other than 1
				// or 2 reports an empty score.
				if (gameTypeId==1) scoreString = (Question.Point*multiplier).ToString();
				else if (gameTypeId==2) scoreString = (CountdownScore*multiplier).ToString();

	            OnTimerTick?.Invoke(QuestionTimeoutUI.Text, scoreString);

				// At zero an unanswered card reports answer 0 with score 0 and closes itself
				// without awaiting the removal; returning false stops this timer.
				if (QuestionTimeout==0)
				{
					if (!IsAnswered)
					{
						IsAnswered=true;
						OnAnswerClicked?.Invoke(Question, 0, 0);

						PopupNavigation.Instance.RemovePageAsync(this, true);
					}
					return false;
				}
				// Once an answer has set IsAnswered, the next tick stops the timer.
				return !IsAnswered;
			});

			// This one-shot tick 25 ms later sends the starting time and score, because
			// OnTimerTick is a public field that callers can set only after the constructor
			// returns. Unlike the per-second tick, it sends CountdownScore times the multiplier
			// for every type other than 1.
			Device.StartTimer(new TimeSpan(0, 0, 0, 0, 25), () =>
			{
				OnTimerTick?.Invoke(QuestionTimeoutUI.Text, (gameTypeId==1 ? Question.Point*multiplier : CountdownScore*multiplier).ToString());
				return false;
			});
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		/// <summary>
		/// The IsAnswered check lets only the first of several taps, or of a tap and the timeout,
		/// count. AnsweredCorrect is only set when the answer is right; a wrong answer leaves it as
		/// it was. For game types other than 2 the score passed is the unchanged start value,
		/// Question.Point.
		/// </summary>
		private async void Answered(int answer)
		{
			if (IsAnswered) return;
			IsAnswered=true;
			if (Question.Question.CorrectAnswer==answer) Question.AnsweredCorrect=true;

			Log.Current.WriteLine("User answered: "+answer.ToString()+" (Question.AnsweredCorrect: "+Question.AnsweredCorrect.ToString()+")");

			OnAnswerClicked?.Invoke(Question, answer, CountdownScore);

			// Lukker spørgsmålet og sender svaret tilbage
			await PopupNavigation.Instance.RemovePageAsync(this, true);
		}
		private void Answer1_Clicked(object sender, EventArgs e)
		{
			Answered(1);
		}
		private void Answer2_Clicked(object sender, EventArgs e)
		{
			Answered(2);
		}
		private void Answer3_Clicked(object sender, EventArgs e)
		{
			Answered(3);
		}
		private void Answer4_Clicked(object sender, EventArgs e)
		{
			Answered(4);
		}

		/// <summary>
		/// The lifeline works once per card: using it dims the area to 0.25 opacity, which this
		/// check then rejects.
		/// </summary>
		private async void Lifeline_Clicked(object sender, EventArgs e)
		{
			if (LifelineArea.Opacity<1) return;

			int answer = -1;

			// With no tokens left the user is offered the shop instead. The alert reports its
			// choice through OnAnswered, and this method checks every 100 ms, sleeping on a pool
			// thread, until answer is no longer -1.
			if (Session.Current.User.Tokens==0)
			{
				answer=-1;
				PopupAlert popupAlert = new PopupAlert("AlertLifelineTitle", "AlertLifelineBuyMore", "AlertLifelineGotoShop", "No");
				popupAlert.OnAnswered+=(a) => { answer=a; };
				await PopupNavigation.Instance.PushAsync(popupAlert);
				while (answer<0) await Task.Run(() => { System.Threading.Thread.Sleep(100); });

				// The alert removes itself when answered; removing it again would throw.
				if (PopupNavigation.Instance.PopupStack.Contains(popupAlert))
					await PopupNavigation.Instance.RemovePageAsync(popupAlert);

				// "Go to the shop" closes the card unanswered (the timer stops, the question stays
				// open) and opens the shop.
				if (answer==0)
				{
					IsAnswered=true;
					await PopupNavigation.Instance.RemovePageAsync(this, true);
					var shop = new Pages.ShopPage();
					shop.OnCloseClicked += async () => await shop.Navigation.PopAsync();
					await Application.Current.MainPage.Navigation.PushAsync(shop);
				}
				return;
			}

			answer=-1;
			// With tokens the user confirms the lifeline; answer 0 is taken as yes, and any other
			// answer leaves the card unchanged.
			PopupAlert popupAlert2 = new PopupAlert("AlertLifelineTitle", "AlertLifelineMessage", "Yes", "No");
			popupAlert2.OnAnswered+=(a) => { answer=a; };
			await PopupNavigation.Instance.PushAsync(popupAlert2);
			while (answer<0) await Task.Run(() => { System.Threading.Thread.Sleep(100); });

			if (PopupNavigation.Instance.PopupStack.Contains(popupAlert2))
				await PopupNavigation.Instance.RemovePageAsync(popupAlert2);

			if (answer==0)
			{
				Question.LifelineWasUsed=true;
				LifelineArea.Opacity=0.25;

				int removedAnswers=0;

				// Picks random answer numbers 1–4 until two visible wrong answers are hidden
				// together with their pencil images, and the correct answer is never picked.
				// Visibility follows the views themselves, so this works for any shuffled layout.
				while (removedAnswers<2)
				{
					int rnd = new Random().Next(4)+1;

					if (Question.Question.CorrectAnswer!=rnd && rnd==1 && ButtonAnswer1.IsVisible) { ButtonAnswer1.IsVisible=false; PencilAnswer1.IsVisible=false; removedAnswers++; }
					else if (Question.Question.CorrectAnswer!=rnd && rnd==2 && ButtonAnswer2.IsVisible) { ButtonAnswer2.IsVisible=false; PencilAnswer2.IsVisible=false; removedAnswers++; }
					else if (Question.Question.CorrectAnswer!=rnd && rnd==3 && ButtonAnswer3.IsVisible) { ButtonAnswer3.IsVisible=false; PencilAnswer3.IsVisible=false; removedAnswers++; }
					else if (Question.Question.CorrectAnswer!=rnd && rnd==4 && ButtonAnswer4.IsVisible) { ButtonAnswer4.IsVisible=false; PencilAnswer4.IsVisible=false; removedAnswers++; }
				}
				
				// The handler is subscribed before sending so the reply cannot arrive unheard. It
				// unsubscribes when the token reply arrives and lets other packages pass.
				Helpers.Socket.Current.OnPackageReceived += HandleOnPackageReceived;
				// Tokens=-1 asks the server to take one token from the user.
				await Helpers.Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "TokenAdd", new bssToken() { UserId=Session.Current.User.UserId, Tokens=-1, Reason="Brugt i turnering" } ));
			}
		}

		/// <summary>
		/// Other commands are ignored; the first TokenAddResponse unsubscribes the handler, so each
		/// card handles a single reply.
		/// </summary>
		void HandleOnPackageReceived(bssPackageEventArgs e)
		{
			if (e.Command!="TokenAddResponse") return;
			Helpers.Socket.Current.OnPackageReceived -= HandleOnPackageReceived;
			TokenAddResponse(JsonConvert.DeserializeObject<bssBooleanResponse>(e.Json));
		}
		public void TokenAddResponse(bssBooleanResponse res)
		{
			// The server's Value replaces the local token count rather than the count being
			// decremented locally.
			Session.Current.User.Tokens=res.Value;
		}

		protected override bool OnBackButtonPressed()
		{
			return base.OnBackButtonPressed();
		}
		protected override bool OnBackgroundClicked()
		{
			// Ved tryk udenfor alert boksen kan appen ikke lukkes
			return false;
		}
		/// <summary>
		/// A label may take up to 95 % of its pencil image's width before its font shrinks.
		/// </summary>
		double maxWidthInPercent = 0.95f;		// 95 %
		double fontDownStep = 0.25;

		void ButtonAnswer_SizeChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Lowers the font by 0.25 whenever the label is wider than 95 % of its pencil image or
		/// taller than MeassureLabel. A smaller font normally resizes the label and fires this
		/// handler again, so a size of 20 steps down to 19.75, 19.5 and so on until the label fits.
		/// Labels 2 to 4 below do the same for their own answers.
		/// </summary>
		private void Label1_SizeChanged(object sender, EventArgs e)
		{
			if (ButtonAnswer1.Width>PencilAnswer1.Width*maxWidthInPercent || ButtonAnswer1.Height>this.MeassureLabel.Height)
			{
				ButtonAnswer1.FontSize=ButtonAnswer1.FontSize-fontDownStep;
			}
		}


		private void Label2_SizeChanged(object sender, EventArgs e)
		{
			if (ButtonAnswer2.Width>PencilAnswer2.Width*maxWidthInPercent || ButtonAnswer2.Height>this.MeassureLabel.Height)
			{
				ButtonAnswer2.FontSize=ButtonAnswer2.FontSize-fontDownStep;
			}
		}

		private void Label3_SizeChanged(object sender, EventArgs e)
		{
			if (ButtonAnswer3.Width>PencilAnswer3.Width*maxWidthInPercent || ButtonAnswer3.Height>this.MeassureLabel.Height)
			{
				ButtonAnswer3.FontSize=ButtonAnswer3.FontSize-fontDownStep;
			}
		}

		private void Label4_SizeChanged(object sender, EventArgs e)
		{
			if (ButtonAnswer4.Width>PencilAnswer4.Width*maxWidthInPercent || ButtonAnswer4.Height>this.MeassureLabel.Height)
			{
				ButtonAnswer4.FontSize=ButtonAnswer4.FontSize-fontDownStep;
			}
		}

		void LabelQuestion_SizeChanged(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// Returns five lines, "Linie1" to "Linie5", joined with Environment.NewLine.
		/// </summary>
		public string MeassureText4 { get { return "Linie1"+Environment.NewLine+"Linie2"+Environment.NewLine+"Linie3"+Environment.NewLine+"Linie4"+Environment.NewLine+"Linie5"; } }
	}
}
