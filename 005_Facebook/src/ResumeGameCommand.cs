/*
 * Resumes the saved game with Id 1 when one exists. It builds a Game from the save, initializes
 * the board with that game and its stored config, and then switches to the in-game screen. When
 * there is no such save, it opens the start-offline-game screen instead.
 */
using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using System.Linq;
using Evolution.Common;
using Evolution.UI;
using Evolution.UI.ViewControllers;
using KamisadoCore;
using KamisadoCore.Controller;

public class ResumeGameCommand: ICommand
{
    public void Invoke(object args = null)
    {
        if (ServiceLocator.Instance.GetService<ISaveGameService>().GetSavedGames().Any(x => x.Id == 1))
        {
            // Find shows that GetSavedGames returns a List. The service is queried again here
            // after the Any check above.
            var savedgame = ServiceLocator.Instance.GetService<ISaveGameService>().GetSavedGames()
                .Find(x => x.Id == 1);
            var game = new Game(savedgame, false);

            MonoSingleton<BoardViewController>.Instance.Initialize(game, savedgame.GameConfig);
            ServiceLocator.Instance.GetService<IScreenManager>()
                .ChangeScreen(UIScreen.InGame, false, Transition.Forvards, Transition.Forvards);
        }
        else
        {
            ServiceLocator.Instance.GetService<IScreenManager>().ChangeScreen(UIScreen.StartOfflineGame, false, Transition.Forvards, Transition.Forvards);
        }
    }
}
