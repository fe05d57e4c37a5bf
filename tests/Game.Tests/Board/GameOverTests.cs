/*
 * Tests the end of a match and what follows it: the game-over popup and its two answers, the
 * restart button, the back key and the choice of won or lost sound. Games are started from the
 * set-up screen with a one-point match, or resumed one move before a win, and played with Move.
 * EffectsPlayed collects the sounds logged meanwhile.
 */
using System.Linq;
using Evolution;
using Evolution.UI;
using Evolution.UI.Popup;
using KamisadoCore;
using KamisadoCore.Model;
using UnityEngine;
using Xunit;
using Color = KamisadoCore.Model.Color;

namespace Game.Tests.Board
{
    public class GameOverTests : BoardTest
    {
        /// <summary>Five moves of a fresh board; white's pink tower reaches black's home row.</summary>
        private void PlayUntilWhiteWins()
        {
            // White moves (5,7) to (5,2), black (7,0) to (7,4), white (4,7) to (3,6), black (1,0)
            // to (1,3), and white (5,2) to (7,0). After the first move each piece is forced, so
            // Move clicks only fields.
            Move(5, 7, 5, 2);
            Move(7, 0, 7, 4);
            Move(4, 7, 3, 6);
            Move(1, 0, 1, 3);
            Move(5, 2, 7, 0);
        }

        [Fact]
        public void GameOver_ThePopupAsksToPlayAgain_YesRestarts_NoStopsAndGoesBack()
        {
            StartBoard();
            var builder = OpenOfflineSetUp();
            // With a match score of 1, the first won round ends the game.
            builder.Score = 1;
            builder.StartGame();
            Changed(UIScreen.InGame, UIScreen.StartOfflineGame);

            Assert.Contains("Woncue", EffectsPlayed(PlayUntilWhiteWins));
            Assert.Equal(GameState.Over, Board.GameState);
            Assert.Equal("Game over", Popup.Title);
            Assert.Equal("White has won the game. Play again?", Popup.Description);
            Assert.Equal("Yes", Popup.Yes);
            Assert.Equal("No", Popup.No);
            Assert.False(Board.AllowInput);

            // The first game and the screen's views are kept, to check that after Yes the views
            // follow the new game.
            var first = Game;
            var points = Object.FindObjectOfType<PointsViewController>();
            var player = Object.FindObjectOfType<PlayerViewController>();
            Assert.Equal(1, points.Score);
            // Yes closes the popup and starts a new game with white's score at 0, rebuilt piece
            // views and input on.
            Popup.OnOk();
            EngineHost.RunFrame();
            Assert.Null(CurrentPopup);
            Assert.NotSame(first, Game);
            Assert.Equal(0, Game.White.Score);
            Assert.True(ViewsMatchBoard());
            Assert.True(Board.AllowInput);
            // The board screen's views follow the new game: its score, its turn and its end's sound.
            Assert.Equal(0, points.Score);
            Move(5, 7, 5, 2);
            Assert.False(player.IsPlayersTurn);

            // The in-game restart button starts the match again from the first position.
            Object.FindObjectOfType<RestartGameBehaviour>().OnClick();
            Assert.Null(Game.Board.PieceToMove);
            Assert.Equal(new Position(5, 7), Game.Board.BoardPositions[5][7].Position);
            Assert.True(ViewsMatchBoard());
            // The same five moves win again, and the points view counts the restarted game's
            // point.
            Assert.Contains("Woncue", EffectsPlayed(PlayUntilWhiteWins));
            Assert.Equal(1, points.Score);

            // No stops the game, returns to the set-up screen and removes every piece view.
            Popup.OnNo();
            Changed(UIScreen.StartOfflineGame, UIScreen.InGame);
            Assert.Null(Board.Game);
            Assert.Empty(Board.Pieces);
            Assert.Null(CurrentPopup);

            // A new game from the set-up screen, on the same board screen: its views follow that game too.
            builder.StartGame();
            Changed(UIScreen.InGame, UIScreen.StartOfflineGame);
            Assert.Equal(0, points.Score);
            Assert.Contains("Woncue", EffectsPlayed(PlayUntilWhiteWins));
            Assert.Equal(1, points.Score);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TheBackKeyStopsTheGameAndGoesBack()
        {
            StartBoard();
            OpenOfflineSetUp().StartGame();
            Changed(UIScreen.InGame, UIScreen.StartOfflineGame);
            Move(5, 7, 5, 2);

            // Escape stops the game and goes back to the set-up screen, destroying the piece
            // views.
            EngineHost.PressKey(KeyCode.Escape);
            Changed(UIScreen.StartOfflineGame, UIScreen.InGame);
            Assert.Null(Board.Game);
            Assert.Empty(Object.FindObjectsOfType<PieceViewController>());
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>
        /// Lostcue plays only in the case where the AI beats the human; a human win, or any win
        /// between two humans, plays Woncue.
        /// </summary>
        [Theory]
        [InlineData(PlayerType.AI, PlayerType.Human, false, "Woncue")]
        [InlineData(PlayerType.AI, PlayerType.Human, true, "Lostcue")]
        [InlineData(PlayerType.Human, PlayerType.AI, true, "Woncue")]
        [InlineData(PlayerType.Human, PlayerType.Human, true, "Woncue")]
        public void TheGameOverSound_IsTheWonOrLostSoundOfTheHumanPlayer(PlayerType black, PlayerType white, bool blackWins, string sound)
        {
            StartBoard();
            // The side to move has a free line to the opponent's home row.
            if (blackWins) Resume(black, white, 1, B(2, 3, Color.green), B(0, 0, Color.orange), W(7, 7, Color.orange), W(6, 7, Color.red));
            else Resume(black, white, 1, W(2, 3, Color.green), W(7, 7, Color.orange), B(0, 0, Color.orange), B(1, 0, Color.red));
            // When the side to move is a human, the test drives its tower straight down the free
            // column: black to row 7, white to row 0. Otherwise the AI moves, and RunUntilAnswered
            // waits until the game is over.
            var played = EffectsPlayed(() =>
            {
                if (Game.ActivePlayer is KamisadoCore.Model.Player) Move(2, 3, 2, blackWins ? 7 : 0);
                RunUntilAnswered(() => Board.GameState == GameState.Over);
            });

            Assert.Contains(sound, played);
            Assert.DoesNotContain(sound == "Woncue" ? "Lostcue" : "Woncue", played);
            // The save of the ended game is deleted.
            Assert.Empty(Service<ISaveGameService>().GetSavedGames());
        }
    }
}
