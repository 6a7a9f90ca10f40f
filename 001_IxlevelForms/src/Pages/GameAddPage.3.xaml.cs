using System;
using System.Linq;
using JalbeZo;
using JalbeZo.Bases;
using JalbeZo.Extensions;
using JalbeZo.Models;
using NavigationSam;
using Ixlevel.Forms.Controls;
using Ixlevel.Forms.Data.Models;
using Ixlevel.Forms.Pages.Challenge;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class GameAddPage : BaseContentPage
  {
    public GameAddPage()
    {
      InitializeComponent();
      ButtonAddGame.Clicked += ButtonAddGame_Clicked;
      ButtonAddGameFriend.Clicked += ButtonAddGameFriend_Clicked;
      // SelectedValues is cleared before the lists are filled, so picks left over from an earlier
      // visit to this page cannot count toward the four required selections.
      ControlClasses.SelectedValues.Clear();
      ControlClasses.PopulateChoicesAndTitlesAndSize(this, flCategory, typeof(QuizCategory), "LARGE");
      ControlClasses.PopulateChoicesAndTitlesAndSize(this, flGameType, typeof(QuizType), "SMALL");
      ControlClasses.PopulateChoicesAndTitlesAndSize(this, flDifficulty, typeof(QuizDifficulty), "SMALL");
      ControlClasses.PopulateChoicesAndTitlesAndSize(this, flLanguages, typeof(QuizLanguage), "SMALL"); 
    }

    private void ButtonAddGameFriend_Clicked(object sender, RhinoEventArgs e)
    {
      flOpponents.Clear();
      // The opponent list is cleared first so that repeated taps do not append a second set of
      // choices.
      ControlClasses.PopulateChoicesAndTitlesAndSize(this, flOpponents, typeof(QuizType), "BIG");
    }

    private async void ButtonAddGame_Clicked(object sender, RhinoEventArgs e)
    {
      // The count alone is checked, not which lists the picks came from; four picks are assumed to
      // mean one from each of category, type, difficulty and language.
      if (ControlClasses.SelectedValues.Count != 4)
      {
        await "You must choose exactly 1 option from each list to play a game".Alert();
        return;
      }

      var viewModel = new ChallengeLoadingPage.WorkParameters();

      // Each selection is matched by the runtime type of its stored value, so one entry per enum
      // is expected; a missing enum yields a null pair value and Convert.ToInt32 then gives 0,
      // which the switches below read as "Any".
      viewModel.category = Convert.ToInt32(ControlClasses.SelectedValues.FirstOrDefault(x => x.Value.GetType() == typeof(Ixlevel.Forms.Data.Models.QuizCategory)).Value);
      viewModel.difficulty = Convert.ToInt32(ControlClasses.SelectedValues.FirstOrDefault(x => x.Value.GetType() == typeof(Ixlevel.Forms.Data.Models.QuizDifficulty)).Value);
      viewModel.language = Convert.ToInt32(ControlClasses.SelectedValues.FirstOrDefault(x => x.Value.GetType() == typeof(Ixlevel.Forms.Data.Models.QuizLanguage)).Value);
      viewModel.type = Convert.ToInt32(ControlClasses.SelectedValues.FirstOrDefault(x => x.Value.GetType() == typeof(Ixlevel.Forms.Data.Models.QuizType)).Value);

      // Category codes jump from 0 straight to 9; values 1 to 8 and anything above 34 fall to the
      // default label rather than throwing.
      switch (viewModel.category)
      {
        // Each label is the localized heading, a line break, then a fixed English name, e.g. the
        // heading for "Category", newline, "General Knowledge" for code 9.
        case 0: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Any Category"; break;
        case 9: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "General Knowledge"; break;
        case 10: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Entertainment Books"; break;
        case 11: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Entertainment Film"; break;
        case 12: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Entertainment Music"; break;
        case 13: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Entertainment Musicals Theatres"; break;
        case 14: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Entertainment Television"; break;
        case 15: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Entertainment Video Games"; break;
        case 16: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Entertainment Board Games"; break;
        case 17: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Science and Nature"; break;
        case 18: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Science Computers"; break;
        case 19: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Science Mathematics"; break;
        case 20: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Mythology"; break;
        case 21: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Sports"; break;
        case 22: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Geography"; break;
        case 23: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "History"; break;
        case 24: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Politics"; break;
        case 25: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Art"; break;
        case 26: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Celebrities"; break;
        case 27: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Animals"; break;
        case 28: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Vehicles"; break;
        case 29: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Comics"; break;
        case 30: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Science Gadgets"; break;
        case 31: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Entertainment Cartoon Anime"; break;
        case 32: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "IxlevelBot Books"; break;
        case 33: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "IxlevelBot Die Simpsons"; break;
        case 34: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "IxlevelBot Internet"; break;
        default: viewModel.categoryDescription = new LocalizationResourceManager().GetValue("Category") + Environment.NewLine + "Error Category"; break;
      }

      // Difficulty 0 means no restriction; 1 to 3 run from easy to hard.
      switch (viewModel.difficulty)
      {
        case 0: viewModel.difficultyDescription = new LocalizationResourceManager().GetValue("Difficulty") + Environment.NewLine + "Any Difficulty"; break;
        case 1: viewModel.difficultyDescription = new LocalizationResourceManager().GetValue("Difficulty") + Environment.NewLine + "Easy"; break;
        case 2: viewModel.difficultyDescription = new LocalizationResourceManager().GetValue("Difficulty") + Environment.NewLine + "Medium"; break;
        case 3: viewModel.difficultyDescription = new LocalizationResourceManager().GetValue("Difficulty") + Environment.NewLine + "Hard"; break;
        default: viewModel.difficultyDescription = new LocalizationResourceManager().GetValue("Difficulty") + Environment.NewLine + "Error Difficulty"; break;
      }

      // Language 0 means no restriction; 1 and 2 select a single language.
      switch (viewModel.language)
      {
        case 0: viewModel.languageDescription = new LocalizationResourceManager().GetValue("Language") + Environment.NewLine + "Any Language"; break;
        case 1: viewModel.languageDescription = new LocalizationResourceManager().GetValue("Language") + Environment.NewLine + "English"; break;
        case 2: viewModel.languageDescription = new LocalizationResourceManager().GetValue("Language") + Environment.NewLine + "German"; break;
        default: viewModel.languageDescription = new LocalizationResourceManager().GetValue("Language") + Environment.NewLine + "Error Language"; break;
      }

      switch (viewModel.type)
      {
        case 1: viewModel.typeDescription = new LocalizationResourceManager().GetValue("GameType") + Environment.NewLine + "Multiple Choice"; break;
        case 2: viewModel.typeDescription = new LocalizationResourceManager().GetValue("GameType") + Environment.NewLine + "True / False"; break;
        // Any type value other than 1 or 2 is rewritten to 0 here, so the loading page never
        // receives an unknown type; the other three fields keep an unknown value and only get an
        // "Error" label.
        default: viewModel.type = 0; viewModel.typeDescription = new LocalizationResourceManager().GetValue("GameType") + Environment.NewLine + "Any Type"; break;
      }

      // third is always sent as 0 from this page.
      viewModel.third = 0;
      // The music and vibration preferences are read at the moment of the tap and passed on as 1
      // or 0, so later preference changes do not reach a game already started.
      viewModel.music = IxlevelPreferences.SoundMusic ? 1 : 0;
      viewModel.vibration = IxlevelPreferences.SoundVibration ? 1 : 0;

      // The filled parameters are handed to the loading page, which receives both the numeric
      // codes and their readable labels.
      await Navigation.PushAsync<ChallengeLoadingPage, ChallengeLoadingPage.WorkParameters>(viewModel);
    }
  }
}
