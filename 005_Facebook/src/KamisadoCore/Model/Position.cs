/*
 * A board field with value equality, so towers and move targets made as separate objects still
 * match. Piece equality and the move rules depend on it.
 */
using System;

namespace KamisadoCore.Model
{
    /// <summary>
    /// X is the column, Y the row; row 0 is black's home row and row 7 white's. Equality is by value.
    /// </summary>
    public class Position : IEquatable<Position>
    {
        public Position()
        {
        }

        public Position(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }

        public bool Equals(Position other)
        {
            return !ReferenceEquals(other, null) && X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Position);
        }

        /// <summary>
        /// Distinct for every field on the 8×8 board because Y is below Board.Size; for example (2,
        /// 3) gives 2 * 8 + 3 = 19.
        /// </summary>
        public override int GetHashCode()
        {
            return X * Board.Size + Y;
        }

        /// <summary>
        /// Without this operator, == would compare references, and code such as a move's end-field
        /// check would fail for equal fields held in different objects. Two nulls are equal.
        /// </summary>
        public static bool operator ==(Position a, Position b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(Position a, Position b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }
}
