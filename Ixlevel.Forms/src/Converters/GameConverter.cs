/*
 * Turns a game, a game question or a user id into the text, flag or image name that a binding
 * shows, and the converter parameter picks which one. Only the parameter's text before any
 * semicolon chooses the case. The Username and AccQuestionSummary cases read the value as an id or
 * a question; every other case casts it to a game first. Names, categories, status and time badges
 * come from the shared UtilIxlevel instance, and the signed-in user comes from the session. An
 * exception is logged and, like an unknown parameter, yields an empty string.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using JalbeZo.Helpers;
using IxlevelShared;
using Ixlevel.Forms.Helpers;
using Ixlevel.Forms.Extensions;

namespace Ixlevel.Forms.Converters
{
    public class GameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try {
                // A null parameter throws on Contains below, so the catch logs it and the result
                // is an empty string.
                string p = (string)parameter;
                // For example "Username;x" selects the same case as "Username"; anything after the
                // first semicolon is ignored here.
                if (p.Contains(";")){
                    p = p.Split(';')[0];
                }
                if (p.Equals("Username")) {
                    // Convert.ToInt32 turns a null value into 0, so a null id is looked up as user
                    // 0.
                    int userId = System.Convert.ToInt32(value);
                    return UtilIxlevel.Current.GetUsernameFromGames(userId);
                }

                if (p.Equals("AccQuestionSummary"))
                {
                    if(value == null) {
                        return "";
                    }
                    bssGameQuestion question = (bssGameQuestion)value; 
                    // For example 200 points in category X gives "200 (X)". When the question was
                    // answered correctly, a suffix with the answering user's name is appended.
                    return question.Point + " (" + UtilIxlevel.Current.GetCategoryFromGames(question.QuestionId) + ")" + (question.AnsweredCorrect ? ", svaret af " + UtilIxlevel.Current.GetUsernameFromGames((int)question.AnsweredUserId) : "");
                }
                // A value that is neither null nor a game throws InvalidCastException here, and
                // the catch returns an empty string.
                bssGame game = (bssGame)value;

                if (game == null)
                {
                    return "";
                }

                if (p.Equals("GamePlayedNew"))
                {
                    return UtilIxlevel.Current.GetGamePlayedNew(game);
                }
                if (p.Equals("GameStatusNew"))
                {
                    return UtilIxlevel.Current.GetGameStatusNew(game);
                }
                if (p.Equals("GameMovesLeft"))
                {
                    return UtilIxlevel.Current.GetGameMovesLeft(game);
                }
                if (p.Equals("IsOpponentPlus"))
                {
                    // Gives the plus flag of the player who is not the signed-in user: player 2's
                    // flag if the user is player 1, otherwise player 1's.
                    return game.UserId1 == Ixlevel.Forms.Helpers.Session.Current.User.UserId ? game.IsUser2Plus : game.IsUser1Plus;
                }
                if (p.Equals("IsPlayer1Turn"))
                {
                    return game.UserId1 == game.CurrentUserId;
                }
                if (p.Equals("IsPlayer2Turn"))
                {
                    return game.UserId2 == game.CurrentUserId;
                }
                if (p.Equals("GameType"))
                {
                    var gameType = Ixlevel.Forms.Helpers.Session.Current.Session.GameTypes.Find(gt => gt.GameTypeId == game.GameTypeId);
                    // The translation key is "GameType" followed by the type's name, so a type
                    // named Classic is looked up as GameTypeClassic.
                    return ("GameType" + gameType.Name).Translate();
                }
                if (p.Equals("GameArrow"))
                {
                    // The arrow is purple while the game is unfinished and the turn is not the
                    // opponent's. A finished game or the opponent's turn gives grey. The two
                    // boolean cases below repeat this test, so exactly one of them is true.
                    if (!game.CurrentUserId.Equals(game.OpponentId) && !game.isGameFinished)
                    {
                        return "ArrowPurple";
                    }
                    else {
                        return "ArrowGrey";
                    }
                }
                if (p.Equals("IsGameArrowPurple"))
                {
                    if (!game.CurrentUserId.Equals(game.OpponentId) && !game.isGameFinished)
                    {
                        return true;
                    }
                    else {
                        return false;
                    }
                }
                if (p.Equals("IsGameArrowGrey"))
                {
                    if (!game.CurrentUserId.Equals(game.OpponentId) && !game.isGameFinished)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                if (p.Equals("ContextMenu"))
                {
                    // A running game offers giving up; a finished one offers hiding it.
                    if(!game.isGameFinished) {
                        return "GameGiveUp".Translate();
                    }
                    else {
                        return "GameHide".Translate();
                    }
                }
                if (p.Equals("GameSince"))
                {
                    if(game.isGameFinished) {
                        // A winner id of 0 marks a tie. Any other winner counts as a win unless it
                        // is the opponent.
                        if (game.FlagWinnerUserId.Equals(0)) {
                            return "GameTied".Translate();
                        }
                        else if(!game.OpponentId.Equals(game.FlagWinnerUserId)) {
                            return "GameWon".Translate();
                        }
                        else {
                            return "GameLost".Translate();
                        }
                    }
                    else {
                        // With no last-played message, a game played under an hour ago shows the
                        // New label: 30 minutes gives New, 90 minutes gives a time badge. When a
                        // message exists, the badge is always used. Badges use the app language
                        // from settings.
                        if(game.LastPlayedMessage.Equals("")) {
                            if((DateTime.Now-game.LastPlayed).TotalHours < 1) {
                                return "New".Translate();
                            }
                            else {
                                return UtilIxlevel.Current.GetTimeBadge(game.LastPlayed, Settings.Current.AppLanguageId);
                            }
                        }
                        else {
                            return UtilIxlevel.Current.GetTimeBadge(game.LastPlayed, Settings.Current.AppLanguageId);
                        }
                    }
                }
            }catch(Exception e) {
                Log.Current.Exception(e, "");
            }
            return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
