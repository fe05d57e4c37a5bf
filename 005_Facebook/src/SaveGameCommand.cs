/*
 * Takes a GameStateInfo snapshot of the current board, game config and state from the
 * BoardViewController singleton and saves it under the given id through the save-game service.
 */
using System;
using System.Linq;
using Evolution.Common;
using KamisadoCore.Model;

public class SaveGameCommand
{
	public SaveGameCommand()
	{
	}

	public void Invoke(int id)
	{
		var saveGameService = ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<KamisadoCore.ISaveGameService>();

		var gameState = new GameStateInfo(id) { 
			CurrentBoardState = new BoardStateInfo {
				PieceToMove = MonoSingleton<BoardViewController>.Instance.Game.Board.PieceToMove, 
				IsBlacksTurn = MonoSingleton<BoardViewController>.Instance.Game.Board.IsBlacksTurn,
				Pieces =
					MonoSingleton<BoardViewController>.Instance.Game.Board.Pieces[0].Concat(
						MonoSingleton<BoardViewController>.Instance.Game.Board.Pieces[1]).ToArray()
			},
			GameConfig = MonoSingleton<BoardViewController>.Instance.Game.Info.GameConfig,
			State = MonoSingleton<BoardViewController>.Instance.GameState,
			TimeStamp = (int)(DateTime.Now - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds};

		saveGameService.Savegame(gameState);
	}
}
