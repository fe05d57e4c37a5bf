using System.Linq;

namespace KamisadoCore.Model
{
    /// <summary>
    /// Serialisable snapshot of a board: all sixteen towers and the tower that must move next (null
    /// while the side to move may choose).
    /// </summary>
    public class BoardStateInfo
    {
        public Piece PieceToMove { get; set; }
        public Piece[] Pieces { get; set; }

        /// <summary>
        /// The side to move while no tower is forced (after a round the loser starts the next one).
        /// </summary>
        public bool IsBlacksTurn { get; set; }

        public override string ToString()
        {
            return "PieceToMove: " + PieceToMove + ", Pieces: [" + (Pieces == null ? "" : string.Join("; ", Pieces.Select(p => p.ToString()))) + "]";
        }
    }
}
