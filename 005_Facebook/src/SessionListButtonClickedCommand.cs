/*
 * Handles a click on a session in the list by reading the manager's active session and resuming
 * its game when the session is running. A running session without a payload gets one from the
 * payload factory first. Resuming works out the local side from the payload and marks the two
 * players as local and online opponent. It then builds a Game from the payload, hands it to the
 * BoardViewController and switches to the in-game screen.
 */
using System;
using Evolution.Multiplayer;
using Evolution.UI;
using Evolution.UI.ViewControllers;
using Evolution.Webservice.Enums;
using KamisadoCore.AI;
using KamisadoCore.Controller;
using KamisadoCore.Model;

using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;

public class SessionListButtonClickedCommand : ICommand
{
	private GameSession<GameStateInfo> _activeSession;

	public SessionListButtonClickedCommand()
	{
	}

	public void Invoke(object args = null)
	{
		_activeSession = ServiceLocator.Instance.GetService<IGameSessionManager<GameStateInfo>>().GameSession;
		// A running session opened before its first move has no payload yet; the registered factory makes it.
		if (_activeSession.PayLoad == null && (_activeSession.Status == SessionStatus.Desynchronised || _activeSession.Status == SessionStatus.Synchronized))
			_activeSession.PayLoad = ServiceLocator.Instance.GetService<IPayloadFactory<GameStateInfo>>().CreateInstance(_activeSession);

		switch (_activeSession.Status)
		{
			case SessionStatus.Desynchronised:
				// A desynchronised session for which the factory still produced no payload is
				// ignored without notice.
				if (_activeSession.PayLoad != null)
				{
					ResumeRunningGame();
				}
				break;
			case SessionStatus.Synchronized:
				// A synchronised session without a payload throws instead.
				if (_activeSession.PayLoad == null)
				{
					throw new InvalidOperationException("The Payload was empty this cant happen here.");
				}
				ResumeRunningGame();
				break;
			case SessionStatus.SessionOpen:
			case SessionStatus.Invitation:
			case SessionStatus.NotFound:
			case SessionStatus.ErrorNotConnected:
			case SessionStatus.ErrorSessionExists:
			case SessionStatus.ErrorUnknownClient:
			case SessionStatus.ErrorTokenExpired:
			case SessionStatus.ErrorProtocoll:
			case SessionStatus.Won:
			case SessionStatus.Lost:
			case SessionStatus.Draw:
			case SessionStatus.Rejected:
			case SessionStatus.UserGaveUp:
			case SessionStatus.OpponentGaveUp:
			case SessionStatus.Timeout:
				break;
			// The statuses listed above do nothing, and any status not listed throws.
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private void ResumeRunningGame()
	{
		var resumeAsBlack = false;

		// When the opponent's id matches the black player's, the local player takes white;
		// otherwise the local player takes black.
		if (_activeSession.PayLoad.OpponentPlayerInfo.Id == _activeSession.PayLoad.GameConfig.BlackPlayer.Id)
		{
			resumeAsBlack = false;
			_activeSession.PayLoad.GameConfig.WhitePlayer.Type = PlayerType.Local;
			_activeSession.PayLoad.GameConfig.BlackPlayer.Type = PlayerType.OnlineOpponent;
		}
		else
		{
			resumeAsBlack = true;
			_activeSession.PayLoad.GameConfig.WhitePlayer.Type = PlayerType.OnlineOpponent;
			_activeSession.PayLoad.GameConfig.BlackPlayer.Type = PlayerType.Local;
		}

		var game = new Game(_activeSession.PayLoad, false);

		MonoSingleton<BoardViewController>.Instance.Initialize(game, _activeSession.PayLoad.GameConfig, resumeAsBlack);

		ServiceLocator.Instance.GetService<IScreenManager>().ChangeScreen(UIScreen.InGame, false, Transition.None, Transition.None, TransitionOrder.NewOnTop);
	}
}
