/*
 * Plays one position resumed from a save, through a sumo push and a won round. It checks the
 * pushed tower's new place, the lost turn, the round score, and the towers reordered on their home
 * rows for the next round.
 */
using System.Linq;
using KamisadoCore.Model;
using UnityEngine;
using Xunit;
using Color = KamisadoCore.Model.Color;

namespace Game.Tests.Board
{
    public class RoundTests : BoardTest
    {
        [Fact]
        public void SumoPushOnTheBoard_ThenTheRoundIsWon_AndTheTowersAreReorderedOnTheirHomeRows()
        {
            StartBoard();
            // White's pink sumo at (3,4) is forced, and black's red tower stands right in front of
            // it at (3,3).
            Resume(PlayerType.Human, PlayerType.Human, 3, W(3, 4, Color.pink, 1),
                B(3, 3, Color.red), W(6, 1, Color.red), W(1, 6, Color.blue), B(0, 0, Color.orange), B(5, 5, Color.green));
            Assert.True(Selected(PieceAt(3, 4)));

            // The sumo's push: a click on the black tower in front of it. Black loses the next turn.
            var pushed = PieceAt(3, 3);
            Click(pushed);
            // The push moves the black tower one field on, to (3,2). Black loses its turn, so
            // white moves again with its red tower at (6,1).
            RunUntil(() => Game.Board.PieceToMove != null && Game.Board.PieceToMove.Position.X == 6);
            Assert.Equal(new Position(3, 2), pushed.Piece.Position);
            Assert.False(Game.Board.IsBlacksTurn);
            Assert.True(Board.AllowInput);
            Assert.True(Selected(PieceAt(6, 1)));
            Assert.True(ViewsMatchBoard());

            // White's red tower reaches black's home row: the round is won and the towers are reordered.
            Click(Board.Fields[6, 0]);
            // BlackWon turns false when white wins the round, with input off. It goes back to null
            // once the next round is set up.
            RunUntil(() => Game.Board.BlackWon == false);
            Assert.False(Board.AllowInput);
            RunUntil(() => Game.Board.BlackWon == null);
            Assert.Equal(1, Game.White.Score);
            Assert.True(ViewsMatchBoard());
            // Row lists one side's towers on row y by column, as column:colourSumoness, so
            // "5:red1" is a red sumo on column 5.
            string Row(int y, bool black) => string.Join(" ", Board.Pieces.Where(p => p.Piece.BelongsToBlack == black && p.Piece.Position.Y == y)
                .OrderBy(p => p.Piece.Position.X).Select(p => p.Piece.Position.X + ":" + p.Piece.Color + p.Piece.Sumoness));
            Assert.Equal("0:orange0 1:red0 2:green0", Row(0, true));
            // White's winning red tower now carries sumoness 1.
            Assert.Equal("5:red1 6:pink1 7:blue0", Row(7, false));
            // Black opens the new round with a free choice of tower.
            Assert.True(Game.Board.IsBlacksTurn);
            Assert.True(Board.AllowInput);
            Assert.Null(Game.Board.PieceToMove);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
