using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using Evolution;
using Evolution.Chat;
using Evolution.Multiplayer;
using Evolution.Webservice;
using Evolution.Webservice.Interfaces;
using KamisadoCore.Controller;
using KamisadoCore.Model;
using UnityEngine;

/// <summary>
/// Controller for the Chat Button in the InGame Menu
/// </summary>
public class ChatButtonViewController : MonoBehaviour {

    /// <summary>
    /// Name of property for binding purposes. Do not change without changing prefab.
    /// </summary>
    private const string NewMessageCountPropName = "NewMessageCount";

    /// <summary>
    /// Chat bubble updates text through binding.
    /// </summary>
    public string NewMessageCount;

    /// <summary>
    /// Enables chat Button when not set to false externally.
    /// </summary>
    public bool ShowIcon = true;

    /// <summary>
    /// For disabling the counter when the corresponding chat view has a new message received.
    /// </summary>
    private bool _ignoreNewMessages;

    /// <summary>
    /// Session manager.
    /// </summary>
    private IGameSessionManager<GameStateInfo> _sessionManager;

    /// <summary>
    /// Current game session.
    /// </summary>
    private GameSession<GameStateInfo> _gameSession;

    /// <summary>
    /// Key value service for timestamp updates on chatroom view.
    /// </summary>
    private IKeyValueService _keyValueService;

    /// <summary>
    /// For disabling the counter when the corresponding chat view has a new message received.
    /// </summary>
    public bool IgnoreNewMessages {
        get { return _ignoreNewMessages; }
        set { _ignoreNewMessages = value; }
    }

    /// <summary>
    /// Initialize, get required services, subscribe to events and set new message count from session.
    /// </summary>
    private void Awake() {
        // The session-change subscription is made before the null check, so a button created
        // without a session still receives one that becomes active later.
        _sessionManager = ServiceLocator.Instance.GetService<IGameSessionManager<GameStateInfo>>();
        _sessionManager.ActiveSessionChanged += OnActiveSessionChanged;
        _keyValueService = WebserviceLocator.Instance.GetService<IKeyValueService>();
        _gameSession = _sessionManager.GameSession;

        // With no active session the icon stays hidden and no property listener is attached.
        // OnClick and UpdateTimestamp then return early until OnActiveSessionChanged supplies a
        // session.
        if (_gameSession == null) {
            ShowIcon = false;
            return;
        }

        _gameSession.OnPropertyChanged += OnPropertyChanged;
        UpdateMessageCount(_gameSession.NewMessageCount);
    }

    /// <summary>
    /// Handle making a different session active.
    /// </summary>
    /// <param name="oldGameSession">Previous session.</param>
    /// <param name="newGameSession">New session.</param>
    private void OnActiveSessionChanged(GameSession<GameStateInfo> oldGameSession, GameSession<GameStateInfo> newGameSession) {
        if (oldGameSession != null) {
            // Detach from the previous session so its message count no longer drives this bubble.
            oldGameSession.OnPropertyChanged -= OnPropertyChanged;
        }

        _gameSession = newGameSession;
        // Only the subscription moves here. The bubble keeps its current text until the new
        // session raises a NewMessageCount change.
        _gameSession.OnPropertyChanged += OnPropertyChanged;
    }

    /// <summary>
    /// Determine whether a property has changed and it is the one we are watching. Update bubble if appropriate. <see cref="NewMessageCountPropName"/>
    /// </summary>
    /// <param name="propertyName">Name of the property that has changed.</param>
    /// <param name="oldValue">Previous value.</param>
    /// <param name="newValue">New value.</param>
    private void OnPropertyChanged(string propertyName, object oldValue, object newValue) {
        Debug.Log("<color=green>Messaged received</color>");
        // The name must match the property the session raises. While IgnoreNewMessages is set,
        // changes are dropped so messages already visible in an open chat are not counted. The
        // cast requires a boxed int; any other type throws InvalidCastException.
        if (propertyName == NewMessageCountPropName && !_ignoreNewMessages) {
            UpdateMessageCount((int) newValue);
        }
    }

    /// <summary>
    /// On multiplayer sessions, show this button.
    /// </summary>
    private void OnEnable() {
        // No current game hides the button. Otherwise it stays active only for online games.
        if (BoardViewController.Instance.Game == null) {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(BoardViewController.Instance.Game.Type == GameType.Online);
    }

    /// <summary>
    /// Format string and set it.
    /// </summary>
    /// <param name="messageCount">number of unread messages.</param>
    private void UpdateMessageCount(int messageCount) {
        NewMessageCount = messageCount.ToString();
        // A count of 3 shows "3" with the icon. Zero or a negative count hides the icon.
        ShowIcon = messageCount > 0;
    }

    /// <summary>
    /// Unsubscribe.
    /// </summary>
    private void OnDestroy() {
        _sessionManager.ActiveSessionChanged -= OnActiveSessionChanged;
        // Detaches from the manager's current session, which is the one OnActiveSessionChanged
        // last attached to.
        if (_sessionManager.GameSession != null) {
            _sessionManager.GameSession.OnPropertyChanged -= OnPropertyChanged;
        }
    }

    /// <summary>
    /// When this button is clicked, update timestamp, remove new message count and hide button.
    /// </summary>
    public void OnClick() {
        if (_gameSession == null) {
            return;
        }
        // The text is reset directly; the session's own NewMessageCount is not touched here.
        NewMessageCount = "0";
        UpdateTimestamp();
        ShowIcon = false;
    }

    /// <summary>
    /// Tell webservice about last read message timestamp.
    /// </summary>
    public void UpdateTimestamp() {
        if (_gameSession == null) {
            return;
        }
        // One key per opponent, e.g. opponent id 42 gives "Chat_42". InGameChatController writes
        // the same key in the same "CHAT" group, so both formats must stay in step.
        var key = string.Format("Chat_{0}", _gameSession.MyOpponentId);
        var timeStamp = ServiceLocator.Instance.GetService<IWebserviceManager>().GetNormalizedTime();
        _keyValueService.SetValue(key, timeStamp.ToString(), "CHAT", true, null);
    }
}
