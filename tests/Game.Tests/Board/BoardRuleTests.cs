/*
 * Checks the board's input rules on the scene that BoardTest builds: which clicks select a piece
 * or move it, and when the game moves a forced piece by itself. Each test reaches a position
 * through the set-up screen or a resumed save. It clicks piece and field views, then asserts on
 * the animator's Selected flag, on the lit fields and on the core game's board.
 */
using System.Linq;
using Evolution.UI;
using KamisadoCore.Model;
using UnityEngine;
using Xunit;
using Color = KamisadoCore.Model.Color;

namespace Game.Tests.Board
{
    public class BoardRuleTests : BoardTest
    {
        /// <summary>
        /// Board.Fields is indexed by two coordinates, so Cast gives All the typed sequence it
        /// needs; the result is true when no field view is Active.
        /// </summary>
        private bool NothingLit()
        {
            return Board.Fields.Cast<FieldViewController>().All(f => !f.Active);
        }

        /// <summary>
        /// A single game carries every case: black is the AI and white, a human, moves first.
        /// </summary>
        [Fact]
        public void ClicksAreIgnored_OnTheOpponentsPieces_OffTheLitFields_WhilePiecesAreBlocked_DuringAMove_OnTheAisTurn_BesideTheForcedPiece()
        {
            StartBoard();
            var builder = OpenOfflineSetUp();
            builder.BlackConfig.IsAi = true;
            builder.StartGame();
            Changed(UIScreen.InGame, UIScreen.StartOfflineGame);

            // The piece at (0,0) is black's, and white is to move, so the click must neither
            // select it nor light a field.
            Click(PieceAt(0, 0));
            Assert.False(Selected(PieceAt(0, 0)));
            Assert.True(NothingLit());

            // From (5,7) the reachable field is (5,2), not (2,5), so after ten frames the piece
            // has not moved and white still has the turn.
            Click(PieceAt(5, 7));
            Click(Board.Fields[2, 5]);
            EngineHost.RunFrames(10);
            Assert.Equal(new Position(5, 7), PieceAt(5, 7).Piece.Position);
            Assert.False(Game.Board.IsBlacksTurn);

            // With BlockPieces set, even white's own piece on white's turn is not selected; the
            // flag is cleared again so the game can go on.
            Board.BlockPieces = true;
            Click(PieceAt(4, 7));
            Assert.False(Selected(PieceAt(4, 7)));
            Board.BlockPieces = false;

            // A legal move starts; while it runs, a click on another white piece selects nothing.
            Click(PieceAt(5, 7));
            Click(Board.Fields[5, 2]);
            Click(PieceAt(3, 7));
            Assert.False(Selected(PieceAt(3, 7)));
            // On the AI's turn input is off, so clicks on the human's piece or on the AI's forced
            // piece light no field.
            RunUntil(() => Game.Board.IsBlacksTurn);
            Assert.False(Board.AllowInput);
            Click(PieceAt(3, 7));
            Click(PieceAt(Game.Board.PieceToMove.Position.X, Game.Board.PieceToMove.Position.Y));
            Assert.True(NothingLit());

            // RunUntilAnswered waits for the AI's move; afterwards white's forced piece stays
            // selected even when another white piece is clicked.
            RunUntilAnswered(() => !Game.Board.IsBlacksTurn && Board.AllowInput);
            var forced = PieceAt(Game.Board.PieceToMove.Position.X, Game.Board.PieceToMove.Position.Y);
            var other = Board.Pieces.First(p => !p.Piece.BelongsToBlack && p != forced);
            Click(other);
            Assert.False(Selected(other));
            Assert.True(Selected(forced));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void AForcedPieceWhoseOnlyMoveIsTheZeroMove_IsMovedAtOnce()
        {
            StartBoard();
            // Black's orange tower is blocked by two white towers; it stays and passes the turn on the orange field.
            Resume(PlayerType.Human, PlayerType.Human, 3, B(0, 0, Color.orange),
                B(6, 0, Color.green), B(7, 0, Color.brown), W(0, 1, Color.blue), W(1, 1, Color.violet), W(5, 5, Color.orange));
            // No click is made: the forced tower's only move is staying put, so the game applies
            // it within ten frames. Staying on the orange field forces white's orange tower at
            // (5,5), which is then selected with (5,4) lit.
            RunUntil(() => !Game.Board.IsBlacksTurn, 10);
            Assert.Equal(new Position(0, 0), PieceAt(0, 0).Piece.Position);
            Assert.Equal(new Position(5, 5), Game.Board.PieceToMove.Position);
            Assert.True(Selected(PieceAt(5, 5)));
            Assert.True(Lit(5, 4));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
