using System;
using System.Linq;
using System.Threading.Tasks;
using JalbeZo.Bases;
using Plugin.InAppBilling;
using Ixlevel.Forms.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GamePlayPage : BaseContentPage
    {
        private async void Init()
        {
            if (Settings.Current.IsAllGameQuestionsViewed)
            {
                await DisplayAlert("", JalbeZo.GlobalRes.Global.Get("LastPage_Message"),
                    JalbeZo.GlobalRes.Global.Get("LastPage_Button"));
                Settings.Current.IsAllGameQuestionsViewed = false;
            }
            else if (Settings.Current.IsCureSaved)
            {
                await DisplayAlert("", JalbeZo.GlobalRes.Global.Get("SaveCure_Message"),
                    JalbeZo.GlobalRes.Global.Get("SaveCure_Button"));
                Settings.Current.IsCureSaved = false;
            }

            int frequency = QuestionMark.GetFrequency(Shared.Models.Game.Index);
            switch (frequency)
            {
                case 2:
                    if (Settings.Current.SkipTwoQuestions > 0)
                    {
                        Settings.Current.SetDynamicQuestionMarkCount(true);
                    }

                    break;
                case 1:
                    if (Settings.Current.SkipTwoQuestions > 0)
                    {
                        Settings.Current.SetDynamicQuestionMarkCount(false);
                    }

                    break;
            }

            if (QuestionMark.IsQuestionMarkState())
            {
                var resUnlockAll = await DisplayAlert("", JalbeZo.GlobalRes.Global.Get("QuestionMark_PopUp_Message") + QuestionMark.GetQuestionMarkCount(), 
                    JalbeZo.GlobalRes.Global.Get("QuestionMark_PopUp_Button1"), JalbeZo.GlobalRes.Global.Get("QuestionMark_PopUp_Button2"));
                if (resUnlockAll)
                {
                    _answerGrid.Grid.IsEnabled = false;

                    try
                    {
                        bool purchased = await BillingViewModel.Instance.MakePurchase("unlock_all");
                        var purchasesResult = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase);
                        var unlockPurchases = purchasesResult?
                            .Where(p => p != null
                                        && p.ProductId == "unlock_all"
                                        && (p.State == PurchaseState.Purchased || p.State == PurchaseState.Restored))
                            .ToList();

                        if (purchasesResult == null)
                        {
                            await DisplayAlert("", JalbeZo.GlobalRes.Global.Get("ProductNotFound"),
                                JalbeZo.GlobalRes.Global.Get("OK"));
                        }
                        else if (unlockPurchases.Count > 0)
                        {
                            foreach (var purchase in unlockPurchases)
                            {
                                Settings.Current.DisableAds = true;
                                BillingViewModel.Instance.Purchases.Add(purchase);
                                BillingViewModel.Instance.UnlockAll();
                                await DisplayAlert("", JalbeZo.GlobalRes.Global.Get("ProductSuccessMessage"),
                                    JalbeZo.GlobalRes.Global.Get("OK"));
                                PageHepler.OpenGamePlay();
                            }
                        }
                        else
                        {
                            await DisplayAlert("", JalbeZo.GlobalRes.Global.Get("ProductNotFound"),
                                JalbeZo.GlobalRes.Global.Get("OK"));
                        }
                    }
                    catch (Exception exception)
                    {
                        await DisplayAlert("", exception + JalbeZo.GlobalRes.Global.Get("ProductFail"),
                            JalbeZo.GlobalRes.Global.Get("OK"));
                    }

                    await Task.Delay(2000);
                    _answerGrid.Grid.IsEnabled = true;
                }
            }
        }
    }
}
