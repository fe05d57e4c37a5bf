/*
 * Turns a live Board into a BoardStateInfo snapshot and back. Both directions copy each tower and
 * its Position, so the snapshot and the board never share objects.
 */
using System.Linq;
using KamisadoCore.Model;

namespace KamisadoCore.Serialization
{
    /// <summary>
    /// Converts between the live board and its serialisable snapshot. Both directions copy the towers.
    /// </summary>
    public static class BoardStateConverter
    {
        internal static BoardStateInfo ToInfo(Board board)
        {
            return new BoardStateInfo
            {
                PieceToMove = Copy(board.PieceToMove),
                IsBlacksTurn = board.IsBlacksTurn,
                Pieces = board.Pieces[0].Concat(board.Pieces[1]).Select(Copy).ToArray()
            };
        }

        internal static Board ToBoard(BoardStateInfo info)
        {
            var board = new Board(info.Pieces.Select(Copy), info.PieceToMove);
            // The saved turn is used only when no tower is forced and the round is not won;
            // otherwise the value the Board constructor set stays.
            if (info.PieceToMove == null && !board.BlackWon.HasValue)
            {
                board.IsBlacksTurn = info.IsBlacksTurn;
            }
            return board;
        }

        /// <summary>
        /// Null passes through, as for a snapshot with no forced tower.
        /// </summary>
        private static Piece Copy(Piece piece)
        {
            return piece == null ? null : piece.Copy();
        }
    }
}
