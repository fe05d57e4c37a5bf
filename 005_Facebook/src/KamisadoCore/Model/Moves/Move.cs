/*
 * An ordinary step of one tower, or a SumoPush pass through the internal constructor; IsTrivial is
 * fixed once, when the move is built.
 */
using KamisadoCore.Model.Interfaces;

namespace KamisadoCore.Model.Moves
{
    public class Move : IMove
    {
        public Move(Board state, Piece piece, Position endPosition) : this(state, piece, endPosition, MoveType.NormalMove)
        {
        }

        internal Move(Board state, Piece piece, Position endPosition, MoveType type)
        {
            State = state;
            Piece = piece;
            EndPosition = endPosition;
            Type = type;
            // Position's == compares by value, so a zero move is trivial even with a new Position
            // for the same field. A SumoPush pass ends where it starts and so counts as trivial
            // too; a null piece gives false.
            IsTrivial = piece != null && piece.Position == endPosition;
        }

        public MoveType Type { get; private set; }
        public Piece Piece { get; private set; }
        public Position EndPosition { get; private set; }
        public Board State { get; set; }
        public bool IsTrivial { get; private set; }

        public override string ToString()
        {
            return Type + " " + Piece + " -> " + EndPosition;
        }
    }
}
