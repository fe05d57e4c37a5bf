using System.Collections.Generic;
using System.Linq;

namespace KamisadoCore.Model
{
    /// <summary>
    /// The live board. BoardPositions is indexed [x][y] (null = free field); Pieces[0] holds black's
    /// towers and Pieces[1] white's. Moves change the towers' positions, never the tower objects.
    /// </summary>
    public class Board
    {
        internal const int Size = 8;

        private static readonly Color[,] Fields = CreateFields();

        internal Board(IEnumerable<Piece> pieces, Piece pieceToMove)
        {
            var all = pieces.ToList();
            Pieces = new[] { all.Where(p => p.BelongsToBlack).ToArray(), all.Where(p => !p.BelongsToBlack).ToArray() };
            BoardPositions = new Piece[Size][];
            for (int x = 0; x < Size; x++)
            {
                BoardPositions[x] = new Piece[Size];
            }
            foreach (var piece in all)
            {
                BoardPositions[piece.Position.X][piece.Position.Y] = piece;
            }
            PieceToMove = pieceToMove == null ? null : At(pieceToMove.Position);
            // Without a forced tower, white moves first.
            IsBlacksTurn = PieceToMove != null && PieceToMove.BelongsToBlack;
            // A tower already on the opponent's home row has won a round whose reordering is still due.
            if (all.Any(p => p.BelongsToBlack && p.Position.Y == Size - 1)) BlackWon = true;
            else if (all.Any(p => !p.BelongsToBlack && p.Position.Y == 0)) BlackWon = false;
            if (BlackWon.HasValue) IsBlacksTurn = !BlackWon.Value;
        }

        /// <summary>
        /// The colour of each field, indexed [x, y].
        /// </summary>
        public static Color[,] Field8X8
        {
            get { return Fields; }
        }

        public Piece[][] BoardPositions { get; private set; }
        public Piece[][] Pieces { get; private set; }
        public Piece PieceToMove { get; internal set; }
        public bool IsBlacksTurn { get; internal set; }

        /// <summary>
        /// The winner of the round, from the winning move until the towers are reordered.
        /// </summary>
        public bool? BlackWon { get; internal set; }

        /// <summary>
        /// Set after a push: PieceToMove is the pushed tower and its owner loses this turn.
        /// </summary>
        internal bool MustPass { get; set; }

        /// <summary>
        /// Who made the last move that was not a zero move; that player causes a deadlock.
        /// </summary>
        internal bool? LastMoverBlack { get; set; }

        internal static bool Inside(int x, int y)
        {
            return x >= 0 && x < Size && y >= 0 && y < Size;
        }

        internal Piece At(int x, int y)
        {
            return Inside(x, y) ? BoardPositions[x][y] : null;
        }

        internal Piece At(Position position)
        {
            return position == null ? null : At(position.X, position.Y);
        }

        internal void Place(Piece piece, Position to)
        {
            if (BoardPositions[piece.Position.X][piece.Position.Y] == piece)
            {
                BoardPositions[piece.Position.X][piece.Position.Y] = null;
            }
            piece.Position = to;
            BoardPositions[to.X][to.Y] = piece;
        }

        internal Board Clone()
        {
            var copy = new Board(Pieces[0].Concat(Pieces[1]).Select(p => p.Copy()), PieceToMove);
            copy.IsBlacksTurn = IsBlacksTurn;
            copy.BlackWon = BlackWon;
            copy.MustPass = MustPass;
            copy.LastMoverBlack = LastMoverBlack;
            return copy;
        }

        private static Color[,] CreateFields()
        {
            const Color o = Color.orange, b = Color.blue, v = Color.violet, p = Color.pink;
            const Color y = Color.yellow, r = Color.red, g = Color.green, n = Color.brown;
            var rows = new[,]
            {
                { o, b, v, p, y, r, g, n },
                { r, o, p, g, b, y, n, v },
                { g, p, o, r, v, n, y, b },
                { p, v, b, o, n, g, r, y },
                { y, r, g, n, o, b, v, p },
                { b, y, n, v, r, o, p, g },
                { v, n, y, b, g, p, o, r },
                { n, g, r, y, p, v, b, o }
            };
            var fields = new Color[Size, Size];
            for (int x = 0; x < Size; x++)
            {
                for (int row = 0; row < Size; row++)
                {
                    fields[x, row] = rows[row, x];
                }
            }
            return fields;
        }
    }
}
