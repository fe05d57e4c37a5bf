/*
 * Copies the current game's info into the active multiplayer session's payload and marks the
 * session as not the local player's turn. A missing session or payload is logged as an error, and
 * nothing is written.
 */
using Evolution.Common;
using Evolution.Multiplayer;
using Evolution.UI.ViewControllers;
using KamisadoCore.Model;
using UnityEngine;

using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;

public class SaveGameToCurrentSessionCommand : ICommand
{
	public SaveGameToCurrentSessionCommand()
	{
	}

	public void Invoke(object args = null)
	{
		if (ServiceLocator.Instance.GetService<IGameSessionManager<GameStateInfo>>().GameSession == null)
		{
			Debug.LogError("Gamesession was null. This shouldnt happen here. Session was Corrupt");
			return;
		}

		if (ServiceLocator.Instance.GetService<IGameSessionManager<GameStateInfo>>().GameSession.PayLoad == null)
		{
			Debug.LogError("PayLoad was null. This shouldnt happen here. Session was Corrupt");
			return;
		}

		// The existing payload is replaced outright, not merged, by the live game's Info object.
		ServiceLocator.Instance.GetService<IGameSessionManager<GameStateInfo>>()
			.GameSession.PayLoad = MonoSingleton<BoardViewController>.Instance.Game.Info;

		ServiceLocator.Instance.GetService<IGameSessionManager<GameStateInfo>>().GameSession.IsMyTurn = false;
	}
}
