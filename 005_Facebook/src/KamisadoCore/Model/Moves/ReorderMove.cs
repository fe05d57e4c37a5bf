using KamisadoCore.Model.Interfaces;

namespace KamisadoCore.Model.Moves
{
    /// <summary>
    /// Lines the towers up on their home rows after a round. Left is seen from each player's seat:
    /// white's left is column 0, black's is column 7. It has no Piece and no EndPosition.
    /// </summary>
    public class ReorderMove : IMove
    {
        public ReorderMove(Board state, bool left)
        {
            State = state;
            Left = left;
        }

        public MoveType Type
        {
            get { return MoveType.ReorderMove; }
        }

        public Piece Piece
        {
            get { return null; }
        }

        public Position EndPosition
        {
            get { return null; }
        }

        public Board State { get; set; }

        public bool IsTrivial
        {
            get { return false; }
        }

        public bool Left { get; private set; }
    }
}
