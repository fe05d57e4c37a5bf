using System;
using System.Collections.Generic;
using KamisadoCore.Model.Interfaces;
using KamisadoCore.Model.Rules;

namespace KamisadoCore.Model
{
    /// <summary>
    /// A tower. Sumoness counts its sumo teeth (0 = plain tower, 4 = quadruple sumo). Two pieces are
    /// equal when they have the same owner and position, because each field holds at most one tower.
    /// </summary>
    public class Piece : IEquatable<Piece>
    {
        public Piece()
        {
        }

        public Piece(bool belongsToBlack, Position position, Color color, int sumoness)
        {
            BelongsToBlack = belongsToBlack;
            Position = position;
            Color = color;
            Sumoness = sumoness;
        }

        public bool BelongsToBlack { get; set; }
        public Position Position { get; set; }
        public Color Color { get; set; }
        public int Sumoness { get; set; }

        public event Action GotUpgrade;

        /// <summary>
        /// The same tower on its own position object, without the listeners.
        /// </summary>
        internal Piece Copy()
        {
            return new Piece(BelongsToBlack, new Position(Position.X, Position.Y), Color, Sumoness);
        }

        /// <summary>
        /// The legal moves of this tower; empty unless it may move now. The flag is false at every
        /// call site and changes nothing.
        /// </summary>
        public List<IMove> GetPossibleMoves(Board board, bool flag)
        {
            return MoveRules.GetMoves(board, this);
        }

        internal void Upgrade()
        {
            if (Sumoness >= MoveRules.MaxSumoness)
            {
                return;
            }
            Sumoness++;
            var handler = GotUpgrade;
            if (handler != null) handler();
        }

        public bool Equals(Piece other)
        {
            return !ReferenceEquals(other, null) && BelongsToBlack == other.BelongsToBlack && Position == other.Position;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Piece);
        }

        public override int GetHashCode()
        {
            return BelongsToBlack ? 1 : 0;
        }

        public override string ToString()
        {
            return (BelongsToBlack ? "black " : "white ") + Color + " " + Position + (Sumoness > 0 ? " sumo " + Sumoness : "");
        }
    }
}
