using System.Collections.Generic;
using KamisadoCore.Model.Interfaces;

namespace KamisadoCore.Model.Moves
{
    /// <summary>
    /// A sumo pushes the towers straight in front of it one field back. EndPosition is the field of
    /// the first pushed tower, where the sumo ends.
    /// </summary>
    public class PushMove : IMove
    {
        private readonly List<Piece> _pushedPieces;

        internal PushMove(Board state, Piece piece, Position endPosition, PushDirection direction, List<Piece> pushedPieces)
        {
            State = state;
            Piece = piece;
            EndPosition = endPosition;
            Direction = direction;
            _pushedPieces = pushedPieces;
        }

        public MoveType Type
        {
            get { return MoveType.PushMove; }
        }

        public Piece Piece { get; private set; }
        public Position EndPosition { get; private set; }
        public Board State { get; set; }

        public bool IsTrivial
        {
            get { return false; }
        }

        public PushDirection Direction { get; private set; }

        /// <summary>
        /// The pushed towers, nearest first, as they stood when the move was found.
        /// </summary>
        public List<Piece> GetPushedPieces()
        {
            return new List<Piece>(_pushedPieces);
        }

        public override string ToString()
        {
            return "PushMove " + Piece + " -> " + EndPosition;
        }
    }
}
