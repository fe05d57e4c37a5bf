/*
 * Listens for incoming multiplayer challenges and shows a high-priority yes/no popup for each one.
 * Answering the popup accepts or declines the challenge through the session manager. Session Ids
 * with a pending answer are kept in a list, so a repeated challenge for the same Id does not show
 * a second popup. An Id is removed from the list only when the session manager calls back after
 * the response. If the session manager is missing, Awake logs an error and does not subscribe, and
 * OnDestroy skips the unsubscribe for the same reason.
 */
using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using System.Collections.Generic;
using Evolution;
using Evolution.Common;
using Evolution.Multiplayer;
using Evolution.UI.Popup;
using KamisadoCore.Model;
using UnityEngine;
using UnityEngine.Assertions;

public class SessionPopupManager : MonoBehaviour
{
    private IGameSessionManager<GameStateInfo> _sessionManager;
    private ILocalization _localization;

    private readonly List<int> _sessionsWaitingForReply = new List<int>();
    
    private void Awake()
    {
        _localization = ServiceLocator.Instance.GetService<ILocalization>();
        _sessionManager = ServiceLocator.Instance.GetService<IGameSessionManager<GameStateInfo>>();
        
        if (_sessionManager == null)
        {
            Evolution.EVODebug.IHDebug.Logger.Error("Unable to get SessionManager. Did you forget to initialize it?");
            return;
        }
        
        _sessionManager.ChallengeReceived += OnNewChallengeReceived;
    }

    private void OnNewChallengeReceived(GameSession<GameStateInfo> newSession)
    {
        // A challenge whose Id is still waiting for a reply is ignored.
        if (_sessionsWaitingForReply.Contains(newSession.Id))
        {
            return;
        }

        _sessionsWaitingForReply.Add(newSession.Id);
        
        var popupDict = new Dictionary<PopupElements, string>()
        {
            {
                PopupElements.Title,
                _localization.GetText("NewChallengeTitle")
            },   
            
            {
                PopupElements.Message,
                string.Format(_localization.GetText("NewChallengeReceivedDesc"), newSession.MyOpponentsName)
            }, 
            
            {
                PopupElements.SecondaryButton,
                _localization.GetText("No")
            }, 
            
            {
                PopupElements.PrimaryButton,
                _localization.GetText("Yes")
            }
        };
        
        // The flag mask chooses which popup elements are shown. The lambda captures this session,
        // so the reply is routed back to the matching challenge.
        var popup = MonoSingleton<PopupFactory>.Instance.Create(popupDict, (PopupElements.SecondaryButton | PopupElements.PrimaryButton | PopupElements.Title | PopupElements.Message), reply => OnNewChallengeReplyReceived(reply, newSession));
            
        PopupRequest.Send(PopupPriority.High, popup);
    }

    private void OnNewChallengeReplyReceived(PopupElements reply, GameSession<GameStateInfo> session)
    {
        // Replies other than the two buttons match no case. In that case no response is sent and
        // the Id stays in the list, so later challenges for it are ignored.
        switch (reply)
        {
            case PopupElements.PrimaryButton:
                _sessionManager.RespondToRequest(session.Id, true, () =>
                {
                    _sessionsWaitingForReply.Remove(session.Id);
                });
                return;
            case PopupElements.SecondaryButton:
                _sessionManager.RespondToRequest(session.Id, false, () =>
                {
                    _sessionsWaitingForReply.Remove(session.Id);
                });

                return;
        }
    }

    private void OnDestroy()
    {
        if (_sessionManager == null)
        {
            return;
        }

        _sessionManager.ChallengeReceived -= OnNewChallengeReceived;
    }
}
