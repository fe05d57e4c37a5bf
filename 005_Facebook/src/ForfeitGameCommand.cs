/*
 * Asks the user to confirm forfeiting the current match in a Yes/No popup. Only the left (Yes)
 * button acts. It forfeits the current session's id, marks that session as given up by the user,
 * and switches to the multiplayer screen. Any other response changes nothing. The services are
 * resolved once, at construction.
 */
using System.Collections.Generic;
using Evolution;
using Evolution.Multiplayer;
using Evolution.UI;
using Evolution.UI.Popup;
using Evolution.UI.ViewControllers;
using KamisadoCore.Model;

public class ForfeitGameCommand : ICommand
{
    private readonly ILocalization _localization;
    private readonly IGameSessionManager<GameStateInfo> _sessionManager;

    public ForfeitGameCommand()
    {
        _localization = Singleton<ServiceContainer>.Instance.GetService<ILocalization>();
        _sessionManager = Singleton<ServiceContainer>.Instance.GetService<IGameSessionManager<GameStateInfo>>();
    }

    public void Invoke(object args = null)
    {
        var dictionary = new Dictionary<PopupElements, string>
        {
            { PopupElements.Header, _localization.GetText("ForfeitMatchTitle") },
            { PopupElements.Body, _localization.GetText("ForfeitMatchDesc") },
            { PopupElements.LeftButton, _localization.GetText("Yes") },
            { PopupElements.RightButton, _localization.GetText("No") }
        };

        IPopup popup = MonoSingleton<PopupFactory>.Instance.Create(dictionary, PopupElements.Header | PopupElements.Body | PopupElements.LeftButton | PopupElements.RightButton, response =>
        {
            if (response == PopupElements.LeftButton)
            {
                // The session is read when Yes is pressed, not when the popup is built.
                _sessionManager.ForfeitMatch(_sessionManager.GameSession.Id);
                _sessionManager.GameSession.UserGaveUp = true;
                var screenManager = Singleton<ServiceContainer>.Instance.GetService<IScreenManager>();
                screenManager.ChangeScreen(UIScreen.Multiplayer);
            }
        });
        PopupRequest.Send(PopupPriority.Requires, popup);
    }
}
