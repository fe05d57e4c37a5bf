/*
 * Checks the autosave: each move replaces the single stored game. Resume and the saved-games list
 * load it in the same position, and the end of the match deletes it. A second game against the AI
 * is then listed with the AI as the enemy.
 */
using System.Linq;
using Evolution.UI;
using KamisadoCore;
using KamisadoCore.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests.Board
{
    public class SaveGameTests : BoardTest
    {
        private GameStateInfo Saved
        {
            // Single fails the test unless exactly one game is stored.
            get { return Service<ISaveGameService>().GetSavedGames().Single(); }
        }

        /// <summary>
        /// The position after white's (5,7) to (5,2) and black's (7,0) to (7,4): white to move,
        /// with its tower at (4,7) forced and (3,6) lit.
        /// </summary>
        private void AssertPositionAfterTwoMoves()
        {
            Assert.False(Game.Board.IsBlacksTurn);
            Assert.True(Game.Board.BoardPositions[5][2].BelongsToBlack == false && Game.Board.BoardPositions[7][4].BelongsToBlack);
            Assert.True(Selected(PieceAt(4, 7)));
            Assert.True(Lit(3, 6));
            Assert.True(ViewsMatchBoard());
        }

        [Fact]
        public void EachMoveIsSaved_ResumeAndTheSavedGamesListLoadItInTheSamePosition_GameOverDeletesIt()
        {
            StartBoard();
            var builder = OpenOfflineSetUp();
            builder.Score = 2;
            builder.StartGame();
            Changed(UIScreen.InGame, UIScreen.StartOfflineGame);
            // Nothing is stored before the first move.
            Assert.Empty(Service<ISaveGameService>().GetSavedGames());
            Move(5, 7, 5, 2);
            Assert.Equal(new Position(7, 0), Saved.CurrentBoardState.PieceToMove.Position);
            Move(7, 0, 7, 4);
            // The same save, id 1, is rewritten after each move, with all 16 towers.
            Assert.Equal(1, Saved.Id);
            Assert.Equal(new Position(4, 7), Saved.CurrentBoardState.PieceToMove.Position);
            Assert.Equal(16, Saved.CurrentBoardState.Pieces.Length);

            EngineHost.PressKey(KeyCode.Escape);
            Changed(UIScreen.StartOfflineGame, UIScreen.InGame);
            // Resume from the set-up screen loads the stored game.
            SceneObject<CommandInvoker>(c => c.Command = Commands.ResumeGameCommand).InvokeCommand();
            Changed(UIScreen.InGame, UIScreen.StartOfflineGame);
            AssertPositionAfterTwoMoves();

            // Stopping the game leaves the save in place; the list is filled after one frame.
            Board.StopGame();
            Changed(UIScreen.StartOfflineGame, UIScreen.InGame);
            var list = SceneObject<LoadGameViewController>();
            EngineHost.RunFrame();
            var item = list.Games.Single();
            // A game just played shows "0 h", and a game between two humans is listed as Local.
            Assert.Equal("0 h", item.LastPlayedTime);
            Assert.Equal(PlayerType.Local, item.EnemyType);
            item.LoadGame();
            Changed(UIScreen.InGame, UIScreen.StartOfflineGame);
            AssertPositionAfterTwoMoves();

            Move(4, 7, 3, 6);
            Move(1, 0, 1, 3);
            Move(5, 2, 7, 0);
            // White's third move wins the round; the wait ends when the next round is set up.
            RunUntil(() => Game.Board.BlackWon == null);

            // White has won the round: black, to move with a free choice, has the move again after Resume.
            EngineHost.PressKey(KeyCode.Escape);
            Changed(UIScreen.MainMenu, UIScreen.InGame);
            SceneObject<CommandInvoker>(c => c.Command = Commands.ResumeGameCommand).InvokeCommand();
            Changed(UIScreen.InGame, UIScreen.MainMenu);
            Assert.True(Game.Board.IsBlacksTurn);
            Assert.Null(Game.Board.PieceToMove);
            // Black's move and white's reply win white the second point of the two-point match, so
            // the game is over and its save is deleted.
            Move(1, 0, 2, 1);
            Move(1, 7, 1, 0);
            Assert.Equal(GameState.Over, Board.GameState);
            Assert.Empty(Service<ISaveGameService>().GetSavedGames());

            // A game against the computer is listed with the computer as the enemy.
            Popup.OnNo();
            Changed(UIScreen.MainMenu, UIScreen.InGame);
            builder = OpenOfflineSetUp();
            builder.BlackConfig.IsAi = true;
            builder.StartGame();
            Changed(UIScreen.InGame, UIScreen.StartOfflineGame);
            Move(5, 7, 5, 2);
            RunUntilAnswered(() => !Game.Board.IsBlacksTurn);
            // Switching the list off and on again rebuilds it from the store.
            list.gameObject.SetActive(false);
            list.gameObject.SetActive(true);
            Assert.Equal(PlayerType.AI, list.Games.Single().EnemyType);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
