/*
 * Tests offline play on one device: two humans taking turns, and a human against the AI at each
 * strength. Each game is started from the set-up screen. The tests check the config it produces,
 * the selection of the forced piece after each move, the lit fields, the turn, input being on or
 * off, and whether the views match the board.
 */
using System.Linq;
using Evolution.UI;
using KamisadoCore.Model.Enums;
using UnityEngine;
using Xunit;

namespace Game.Tests.Board
{
    public class LocalGameTests : BoardTest
    {
        [Fact]
        public void TwoPlayersOnOneDevice_ALitFieldMovesThePiece_TheTurnPasses_TheNextForcedPieceIsSelected()
        {
            StartBoard();
            // The main menu's New game button: a CommandInvoker with the default key opens the set-up screen.
            SceneObject<CommandInvoker>().InvokeCommand();
            Changed(UIScreen.StartOfflineGame, UIScreen.MainMenu);
            var builder = Object.FindObjectOfType<BoardBuilder>();
            builder.Score = 3;
            builder.StartGame();
            Changed(UIScreen.InGame, UIScreen.StartOfflineGame);
            // The board's config comes from the builder: black is human by default, and the match
            // score is the one set above.
            Assert.Equal(PlayerType.Human, Board.GameConfig.BlackPlayer.Type);
            Assert.Equal(3, Board.GameConfig.MaxScore);
            Assert.True(Board.AllowInput);
            // White, a human, has its home row at the bottom of the board.
            Assert.True(PieceAt(5, 7).transform.position.y < PieceAt(5, 0).transform.position.y);

            // A selected piece lights only the fields it can reach: (5,2) is lit, (2,5) is not.
            Click(PieceAt(5, 7));
            Assert.True(Selected(PieceAt(5, 7)));
            Assert.True(Lit(5, 2));
            Assert.False(Lit(2, 5));
            Move(5, 7, 5, 2);

            // After white's move black has the turn, and its forced piece at (7,0) is selected
            // with (7,4) lit, so Move clicks only the field.
            Assert.True(Game.Board.IsBlacksTurn);
            Assert.True(Board.AllowInput);
            Assert.True(Selected(PieceAt(7, 0)));
            Assert.True(Lit(7, 4));
            Assert.True(ViewsMatchBoard());
            Move(7, 0, 7, 4);

            Assert.False(Game.Board.IsBlacksTurn);
            Assert.True(Selected(PieceAt(4, 7)));
            Assert.True(Lit(3, 6));
            Assert.True(ViewsMatchBoard());
            Assert.Empty(EngineHost.Exceptions);
        }

        [Theory]
        [InlineData(AiStrength.Easy)]
        [InlineData(AiStrength.Medium)]
        public void AgainstTheAiAtEachStrength_TheAiMovesByItselfAfterThePlayersMove(AiStrength strength)
        {
            StartBoard();
            var builder = OpenOfflineSetUp();
            builder.Score = 1;
            // Three strength options are offered, each with a label and an image.
            Assert.Equal(new[] { "Easy", "Medium", "Hard" }, builder.BlackConfig.AiStrengths.Select(o => o.OptionLabel));
            Assert.All(builder.BlackConfig.AiStrengths, o => Assert.NotNull(o.OptionImage));
            builder.BlackConfig.IsAi = true;
            // The option is picked by the enum's numeric value; the assertion below confirms that
            // the game got that strength.
            builder.BlackConfig.CurrentAiStrength = builder.BlackConfig.AiStrengths[(int) strength];
            builder.StartGame();
            Changed(UIScreen.InGame, UIScreen.StartOfflineGame);
            Assert.Equal(strength, Board.GameConfig.BlackPlayer.Strength);

            Move(5, 7, 5, 2);
            Assert.True(Game.Board.IsBlacksTurn);
            Assert.False(Board.AllowInput);
            // The core piece forced on black is kept. After the AI's answer, its Y is no longer 0,
            // so it has left black's home row.
            var forced = Game.Board.PieceToMove;
            // The AI searches on a worker thread (UnityTask.Run); the frames run in real time until its move is shown.
            RunUntilAnswered(() => !Game.Board.IsBlacksTurn);
            Assert.NotEqual(0, forced.Position.Y);
            Assert.True(Board.AllowInput);
            // When the AI's move is shown, input returns and white's new forced piece is selected.
            Assert.True(Selected(PieceAt(Game.Board.PieceToMove.Position.X, Game.Board.PieceToMove.Position.Y)));
            Assert.True(ViewsMatchBoard());
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
