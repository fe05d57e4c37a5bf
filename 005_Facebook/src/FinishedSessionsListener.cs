using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using System;
using System.Collections.Generic;
using System.Text;
using Evolution;
using Evolution.Multiplayer;
using Evolution.UI.Popup;
using KamisadoCore.Model;
using Evolution.Webservice.Enums;
using UnityEngine;

/// <summary>
/// When a session ends while this listener is active, this will display a popup with game result.
/// </summary>
public class FinishedSessionsListener : MonoBehaviour {

    /// <summary>
    /// Game session manager.
    /// </summary>
    private IGameSessionManager<GameStateInfo> _sessionManager;

    /// <summary>
    /// Service for texts.
    /// </summary>
    private ILocalization _localization;

    /// <summary>
    /// Initialize and subscribe to session-over event.
    /// </summary>
    private void Awake() {
        _sessionManager = ServiceLocator.Instance.GetService<IGameSessionManager<GameStateInfo>>();
        _localization = ServiceLocator.Instance.GetService<ILocalization>();
        // The subscription lasts from Awake to OnDestroy. Results therefore pop up even while this
        // component is disabled.
        _sessionManager.SessionsOver += OnSessionsOver;
    }

    /// <summary>
    /// For each session, pop-up a result dialog.
    /// </summary>
    /// <param name="sessionIds">List of session ids.</param>
    private void OnSessionsOver(List<int> sessionIds) {
        // Each finished session gets its own high-priority popup, in the order the ids arrive.
        foreach (var id in sessionIds) {
            CreatePopup(_sessionManager.GetGameSession(id));
        }
    }

    /// <summary>
    /// Popup that displays game result. <see cref="GetResultText"/> is used to display result.
    /// </summary>
    /// <param name="session">GameSession object.</param>
    private void CreatePopup(GameSession<GameStateInfo> session) {
        var content = new Dictionary<PopupElements, string>
        {
            {PopupElements.Title, _localization.GetText("GameOver")},
            {PopupElements.Body, GetResultText(session)},
            {PopupElements.ButtonOne, _localization.GetText("Ok")}
        };
        // The callback is null, so the OK button only dismisses the popup.
        var popup = MonoSingleton<PopupFactory>.Instance.Create(content, PopupElements.Title | PopupElements.Body | PopupElements.ButtonOne, null);
        PopupRequest.Send(PopupPriority.High, popup, false);
    }

    /// <summary>
    /// Display result as text.
    /// </summary>
    /// <param name="session">GameSession with all required information.</param>
    /// <returns>Battle result.</returns>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    private string GetResultText(GameSession<GameStateInfo> session) {
        var builder = new StringBuilder();
        // "PlayerVsPlayer" is formatted with {0} as the own name and {1} as the opponent's. Each
        // result text receives the Elo change as {0}.
        builder.Append(string.Format(_localization.GetText("PlayerVsPlayer"), session.MyName, session.MyOpponentsName));
        switch (session.Status) {
            case SessionStatus.UserWon:
                return builder.AppendLine().Append(string.Format(_localization.GetText("PlayerWonDesc"), session.MyDeltaElo)).ToString();
            case SessionStatus.UserLost:
                return builder.AppendLine().Append(string.Format(_localization.GetText("PlayerLostDesc"), session.MyDeltaElo)).ToString();
            case SessionStatus.Draw:
                return builder.AppendLine().Append(string.Format(_localization.GetText("PlayerDrewDesc"), session.MyDeltaElo)).ToString();
            default:
                // Any other status throws. This escapes OnSessionsOver, and no popups are created
                // for the remaining ids in that list.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Unsubscribe.
    /// </summary>
    private void OnDestroy() {
        _sessionManager.SessionsOver -= OnSessionsOver;
    }
}
