/*
 * Asks the user through a localized Yes/No popup whether to clear finished sessions. On Yes, it
 * stores the current normalized webservice time under "EmptiedSessionList" in the "PLAYERPREFS"
 * group. In the callback passed to that save, it removes every session whose value reports IsOver
 * from the session manager. Awake must run before OnClick, because both the popup texts and the
 * loading text come from the cached localization service.
 */
using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using System.Collections.Generic;
using System.Linq;
using Evolution;
using Evolution.Common;
using Evolution.Interfaces;
using Evolution.Multiplayer;
using Evolution.UI.Popup;
using Evolution.Webservice;
using Evolution.Webservice.Interfaces;
using KamisadoCore.Model;
using UnityEngine;

/// <summary>
/// Remove finished sessions from list.
/// </summary>
public class EmptyFinishiedSessionsListButton : MonoBehaviour, IClickable {

    /// <summary>
    /// Service for texts.
    /// </summary>
    private ILocalization _localization;

    /// <summary>
    /// Get localization service.
    /// </summary>
    private void Awake() {
        _localization = ServiceLocator.Instance.GetService<ILocalization>();
    }

    /// <summary>
    /// On click, show a popup.
    /// </summary>
    public void OnClick() {
        // "Yes" is mapped to ButtonOne and "No" to ButtonTwo, so ButtonOne is the confirming
        // choice that OnPopupResponseReceived checks for.
        var content = new Dictionary<PopupElements, string>
        {
            {PopupElements.Title, _localization.GetText("EmptySessionListTitle")},
            {PopupElements.Body, _localization.GetText("EmptySessionListDesc")},
            {PopupElements.ButtonTwo, _localization.GetText("No")},
            {PopupElements.ButtonOne, _localization.GetText("Yes")}
        };
        var popup = MonoSingleton<PopupFactory>.Instance.Create(content, PopupElements.Title | PopupElements.Body | PopupElements.ButtonOne | PopupElements.ButtonTwo, OnPopupResponseReceived);
        PopupRequest.Send(PopupPriority.High, popup, false);
    }

    /// <summary>
    /// Just save the timestamp and remove the sessions.
    /// </summary>
    /// <param name="response">Element that was chosen in the popup.</param>
    private void OnPopupResponseReceived(PopupElements response) {
        // Any response other than ButtonOne, including the "No" button, returns early and leaves
        // the session list unchanged.
        if (response != PopupElements.ButtonOne) {
            return;
        }
        var keyValueService = WebserviceLocator.Instance.GetService<IKeyValueService>();
        var webService = ServiceLocator.Instance.GetService<IWebserviceManager>();
        var sessionManager = ServiceLocator.Instance.GetService<IGameSessionManager<GameStateInfo>>();
        // The loading popup stays open while the timestamp is being saved and is killed inside the
        // save callback.
        var loadingPopup = MonoSingleton<PopupFactory>.Instance.CreateLoadingPopup(_localization.GetText("PleaseWait"));
        // Removing the sessions happens only inside the callback handed to SetValue, not right
        // after this call returns.
        keyValueService.SetValue("EmptiedSessionList", webService.GetNormalizedTime().ToString(), "PLAYERPREFS", true, s => {
            var finishedSessions = sessionManager.GameSessions.FindAll(session => session.Value.IsOver);
            if (finishedSessions == null) {
                return;
            }
            // Takes the Value of each finished entry and puts them into a list, the form
            // RemoveSessions is given here.
            var sessions = finishedSessions.Select(session => session.Value).ToList();
            sessionManager.RemoveSessions(sessions);
            loadingPopup.Kill();
        });
    }
}
