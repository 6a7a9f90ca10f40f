using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalbeZo.Bases;
using Ixlevel.Forms.Logic;
using Ixlevel.Forms.Model;
using Ixlevel.Forms.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GameAddPage : BaseContentPage
    {
        async Task LoadData()
        {
            var Result = await DataService.INSTANCE.LoadGames();

            // When the first item of the load result is false, the method returns without changing
            // the list, so the screen stays as it was.
            if (Result.Item1)
            {
                IEnumerable<AddGame> TMP_Games = await new DataLogic().CalculateAddGames(Result.Item2);

                // Only Android and iOS fill the list; on any other platform no games are shown.
                if (Device.RuntimePlatform == Device.Android)
                    PetroGames.SetBinding(ItemsView.ItemsSourceProperty, new Binding() { Path = "TmpGames", Source = this, Converter = new BindListConverter() });
                else if (Device.RuntimePlatform == Device.iOS)
                    foreach (var Game in TMP_Games)
                        PetroGames.Children.Add(new AddGameView(Game));
            }
        }
    }
}
