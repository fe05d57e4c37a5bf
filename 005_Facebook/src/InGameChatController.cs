using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using Evolution;
using Evolution.Chat;
using Evolution.Multiplayer;
using Evolution.Webservice;
using Evolution.Webservice.Interfaces;
using KamisadoCore.Model;
using UnityEngine;

/// <summary>
/// Integrates chat service and opens chat view.
/// </summary>
public class InGameChatController : MonoBehaviour {

    /// <summary>
    /// Chat service.
    /// </summary>
    private IChatService _chatService;

    /// <summary>
    /// Gets and sets display state of chat viewport.
    /// </summary>
    public bool IsVisible { get; set; }

    /// <summary>
    /// Game session, isn't guaranteed to be set in time for OnEnable.
    /// </summary>
    private GameSession<GameStateInfo> _gameSession;

    /// <summary>
    /// Key value service for timestamp updates.
    /// </summary>
    private IKeyValueService _keyValueService;

    /// <summary>
    /// Filters out the new message event so it is handled only once per timestamp.
    /// </summary>
    private int _lastTimeStamp;

    /// <summary>
    /// Session manager.
    /// </summary>
    private IGameSessionManager<GameStateInfo> _sessionManager;

    /// <summary>
    /// Displayed on the chat title component.
    /// </summary>
    public string ChatTitle;

    /// <summary>
    /// Only reference this script should have: Creates the chat components.
    /// </summary>
    public ChatViewController ChatViewController;

    /// <summary>
    /// Initialize the chat view and subscribe to new chat messages.
    /// </summary>
    private void OnEnable() {
        // Subscriptions are made on every enable and removed in OnDisable, so each enable/disable
        // pair adds and removes one handler.
        _sessionManager = ServiceLocator.Instance.GetService<IGameSessionManager<GameStateInfo>>();
        _sessionManager.ActiveSessionChanged += OnActiveSessionChanged;
        _gameSession = _sessionManager.GameSession;

        _chatService = ServiceLocator.Instance.GetService<IChatService>();
        _keyValueService = WebserviceLocator.Instance.GetService<IKeyValueService>();
        // Without an active session the chat view is not initialised. OnActiveSessionChanged
        // initialises it once a session becomes active.
        if (_gameSession == null) {
            return;
        }

        ChatViewController.Init(_gameSession.MyOpponentId, _chatService, false);
        ChatViewController.Chat.OnMessageAdded += OnMessageAdded;
        ChatTitle = _gameSession.MyOpponentsName;
    }

    /// <summary>
    /// Simple fake destroy to remove listener.
    /// </summary>
    private void OnDisable() {
        // OnDestroy only unsubscribes, so it mirrors OnEnable. Unity still calls OnDestroy later,
        // and removing an absent C# event handler has no effect.
        OnDestroy();
    }

    /// <summary>
    /// Update timestamp if already visible.
    /// </summary>
    /// <param name="message">Message.</param>
    private void OnMessageAdded(ChatMessage message) {
        var newTimeStamp = ServiceLocator.Instance.GetService<IWebserviceManager>().GetNormalizedTime();
        // Messages count as read only while the chat is visible. Several messages arriving within
        // the same normalized time value cause just one timestamp write.
        if (!IsVisible || newTimeStamp == _lastTimeStamp) {
            return;
        }
        UpdateTimestamp();
        _lastTimeStamp = ServiceLocator.Instance.GetService<IWebserviceManager>().GetNormalizedTime();
    }

    /// <summary>
    /// Session has changed, re-subscribe eventual new chat view.
    /// </summary>
    /// <param name="oldSession">old session.</param>
    /// <param name="newSession">new session.</param>
    private void OnActiveSessionChanged(GameSession<GameStateInfo> oldSession, GameSession<GameStateInfo> newSession) {
        // Re-activating the same session keeps the existing chat view and its subscription.
        if (oldSession != null && oldSession.Id == newSession.Id)
        {
            return;
        }

        if (ChatViewController.Chat != null) {
            ChatViewController.Chat.OnMessageAdded -= OnMessageAdded;
        }

        //before destroy it we need to know if the chat was already opened or not
        bool chatWasOpened = ChatViewController.enabled;
        ChatViewController.Clear();
        // The third argument carries over whether the chat was open before it was cleared.
        ChatViewController.Init(newSession.MyOpponentId, _chatService, chatWasOpened);

        ChatTitle = newSession.MyOpponentsName;
        _gameSession = newSession;

        // The handler is attached to the Chat present after Init.
        ChatViewController.Chat.OnMessageAdded += OnMessageAdded;
    }

    /// <summary>
    /// Tell webservice about last read message timestamp.
    /// </summary>
    private void UpdateTimestamp() {
        // Same key format and "CHAT" group as ChatButtonViewController.UpdateTimestamp.
        var key = string.Format("Chat_{0}", _gameSession.MyOpponentId);
        var timeStamp = ServiceLocator.Instance.GetService<IWebserviceManager>().GetNormalizedTime();
        _keyValueService.SetValue(key, timeStamp.ToString(), "CHAT", true, null);
    }

    /// <summary>
    /// Unregister.
    /// </summary>
    private void OnDestroy() {
        _sessionManager.ActiveSessionChanged -= OnActiveSessionChanged;
        if(ChatViewController.Chat != null) {
            ChatViewController.Chat.OnMessageAdded -= OnMessageAdded;
        }
    }
}
