using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using Evolution;
using Evolution.Multiplayer;
using KamisadoCore.Model;
using UnityEngine;

/// <summary>
/// Small script that hides this GameObject when the opponent forfeited or after you forfeited.
/// </summary>
public class HideOnGameForfeited : MonoBehaviour {
    /// <summary>
    /// Game session manager.
    /// </summary>
    private IGameSessionManager<GameStateInfo> _sessionManager;

    /// <summary>
    /// Game session of session manager.
    /// </summary>
    private GameSession<GameStateInfo> _gameSession;

    /// <summary>
    /// Service locator setup and event subscibe. Align game session with manager.
    /// </summary>
    private void Awake() {
        _sessionManager = ServiceLocator.Instance.GetService<IGameSessionManager<GameStateInfo>>();
        _sessionManager.ActiveSessionChanged += OnActiveSessionChanged;
        // This can be null when no session is active yet. UpdateView dereferences it, so a session
        // must be set before that call.
        _gameSession = _sessionManager.GameSession;
    }

    /// <summary>
    /// Update game session.
    /// </summary>
    /// <param name="oldSession">Old game session.</param>
    /// <param name="newSession">Current game session.</param>
    private void OnActiveSessionChanged(GameSession<GameStateInfo> oldSession, GameSession<GameStateInfo> newSession) {
        // Only the reference is swapped. The view changes only on the next UpdateView call.
        _gameSession = newSession;
    }

	/// <summary>
	/// Simple call to update view depending on game session.
	/// </summary>
	public void UpdateView() {
		// Hidden when either side gave up, shown otherwise. This runs only when UpdateView is
		// called, never on a session change.
		gameObject.SetActive(!(_gameSession.UserGaveUp || _gameSession.OpponentGaveUp));
	}

    /// <summary>
    /// Unsubscribe.
    /// </summary>
    private void OnDestroy() {
        _sessionManager.ActiveSessionChanged -= OnActiveSessionChanged;
    }
}
