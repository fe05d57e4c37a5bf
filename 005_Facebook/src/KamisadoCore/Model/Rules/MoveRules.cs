using System;
using System.Collections.Generic;
using System.Linq;
using KamisadoCore.Model.Interfaces;
using KamisadoCore.Model.Moves;

namespace KamisadoCore.Model.Rules
{
    /// <summary>
    /// The rules: which moves are legal and what a move does to a board. A tower moves straight or
    /// diagonally forward over free fields; sumos move less far and may push. After a move the
    /// opponent must move their tower of the colour of the field the mover stands on.
    /// </summary>
    public static class MoveRules
    {
        internal const int MaxSumoness = 4;

        // Indexed by Sumoness.
        private static readonly int[] MaxSteps = { 7, 5, 3, 1, 1 };
        private static readonly int[] Points = { 1, 3, 7, 15, 15 };

        /// <summary>
        /// The legal moves of a tower: none unless it belongs to the side to move and is the forced
        /// tower (if there is one). A forced tower that cannot move gets its zero move.
        /// </summary>
        internal static List<IMove> GetMoves(Board board, Piece piece)
        {
            var moves = new List<IMove>();
            var own = board == null || piece == null ? null : board.At(piece.Position);
            if (own == null || board.BlackWon.HasValue || own.BelongsToBlack != piece.BelongsToBlack || own.BelongsToBlack != board.IsBlacksTurn
                || (board.PieceToMove != null && board.PieceToMove != own))
            {
                return moves;
            }
            if (board.MustPass)
            {
                moves.Add(new Move(board, own, own.Position, MoveType.SumoPush));
                return moves;
            }
            AddSteps(board, own, moves);
            if (moves.Count == 0 && board.PieceToMove != null)
            {
                moves.Add(new Move(board, own, own.Position));
            }
            return moves;
        }

        /// <summary>
        /// All legal moves of the side to move.
        /// </summary>
        internal static List<IMove> GetAllMoves(Board board)
        {
            if (board.PieceToMove != null)
            {
                return GetMoves(board, board.PieceToMove);
            }
            return board.Pieces[board.IsBlacksTurn ? 0 : 1].SelectMany(p => GetMoves(board, p)).ToList();
        }

        /// <summary>
        /// Applies a legal move. The towers are found by position, so a move found on a copy of the
        /// board applies as well. Returns the points the move wins (0 unless it ends the round).
        /// </summary>
        internal static int Apply(Board board, IMove move)
        {
            if (move.Type == MoveType.ReorderMove)
            {
                Reorder(board, ((ReorderMove)move).Left);
                return 0;
            }
            var piece = board.At(move.Piece.Position);
            var black = piece.BelongsToBlack;
            board.IsBlacksTurn = !black;
            switch (move.Type)
            {
                case MoveType.PushMove:
                    var direction = Direction(piece);
                    var pushed = Chain(board, piece);
                    for (int i = pushed.Count - 1; i >= 0; i--)
                    {
                        board.Place(pushed[i], new Position(pushed[i].Position.X, pushed[i].Position.Y + direction));
                    }
                    board.Place(piece, new Position(move.EndPosition.X, move.EndPosition.Y));
                    board.LastMoverBlack = black;
                    board.MustPass = true;
                    board.PieceToMove = pushed[0];
                    return 0;
                case MoveType.SumoPush:
                    board.MustPass = false;
                    board.PieceToMove = Forced(board, !black, piece.Position);
                    return 0;
            }
            var zero = move.EndPosition == piece.Position;
            if (!zero)
            {
                board.Place(piece, new Position(move.EndPosition.X, move.EndPosition.Y));
                board.LastMoverBlack = black;
                if (piece.Position.Y == (black ? Board.Size - 1 : 0))
                {
                    var points = Points[piece.Sumoness];
                    piece.Upgrade();
                    return EndRound(board, black, points);
                }
            }
            board.PieceToMove = Forced(board, !black, piece.Position);
            if (zero && IsDeadlock(board, piece))
            {
                // The player whose last real move led into the deadlock loses the round.
                return EndRound(board, !(board.LastMoverBlack ?? !black), 1);
            }
            return 0;
        }

        private static int EndRound(Board board, bool blackWon, int points)
        {
            board.BlackWon = blackWon;
            board.IsBlacksTurn = !blackWon;
            board.PieceToMove = null;
            return points;
        }

        private static int Direction(Piece piece)
        {
            return (int)(piece.BelongsToBlack ? PushDirection.TowardsRow7 : PushDirection.TowardsRow0);
        }

        private static bool IsFree(Board board, int x, int y)
        {
            return Board.Inside(x, y) && board.At(x, y) == null;
        }

        private static Piece Forced(Board board, bool black, Position field)
        {
            var color = Board.Field8X8[field.X, field.Y];
            return board.Pieces[black ? 0 : 1].FirstOrDefault(p => p.Color == color);
        }

        /// <summary>
        /// Moves over free fields in the three forward directions, then the push of a sumo.
        /// </summary>
        private static void AddSteps(Board board, Piece piece, List<IMove> moves)
        {
            var direction = Direction(piece);
            var maxSteps = MaxSteps[Math.Min(piece.Sumoness, MaxSumoness)];
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int step = 1; step <= maxSteps; step++)
                {
                    int x = piece.Position.X + dx * step, y = piece.Position.Y + direction * step;
                    if (!IsFree(board, x, y))
                    {
                        break;
                    }
                    moves.Add(new Move(board, piece, new Position(x, y)));
                }
            }
            var pushed = Chain(board, piece);
            if (pushed.Count > 0 && pushed.Count <= piece.Sumoness && pushed.All(p => p.BelongsToBlack != piece.BelongsToBlack && p.Sumoness < piece.Sumoness))
            {
                var last = pushed[pushed.Count - 1].Position;
                if (IsFree(board, last.X, last.Y + direction))
                {
                    var end = new Position(piece.Position.X, piece.Position.Y + direction);
                    moves.Add(new PushMove(board, piece, end, (PushDirection)direction, pushed));
                }
            }
        }

        /// <summary>
        /// The number of directions in which a tower could reach the opponent's home row in one move.
        /// </summary>
        internal static int OpenLines(Board board, Piece piece)
        {
            var direction = Direction(piece);
            var distance = piece.BelongsToBlack ? Board.Size - 1 - piece.Position.Y : piece.Position.Y;
            if (distance == 0 || distance > MaxSteps[Math.Min(piece.Sumoness, MaxSumoness)])
            {
                return 0;
            }
            var lines = 0;
            for (int dx = -1; dx <= 1; dx++)
            {
                var step = 1;
                while (step <= distance && IsFree(board, piece.Position.X + dx * step, piece.Position.Y + direction * step))
                {
                    step++;
                }
                if (step > distance) lines++;
            }
            return lines;
        }

        /// <summary>
        /// The towers standing without a gap straight in front of a sumo, nearest first.
        /// </summary>
        private static List<Piece> Chain(Board board, Piece piece)
        {
            var chain = new List<Piece>();
            if (piece.Sumoness == 0)
            {
                return chain;
            }
            var direction = Direction(piece);
            for (int y = piece.Position.Y + direction; board.At(piece.Position.X, y) != null; y += direction)
            {
                chain.Add(board.At(piece.Position.X, y));
            }
            return chain;
        }

        /// <summary>
        /// After a zero move: following the forced towers, every one is blocked until a tower comes up
        /// again, so zero moves would go on for ever.
        /// </summary>
        private static bool IsDeadlock(Board board, Piece zeroMoved)
        {
            var seen = new HashSet<Piece> { zeroMoved };
            var moves = new List<IMove>();
            for (var piece = board.PieceToMove; piece != null; piece = Forced(board, !piece.BelongsToBlack, piece.Position))
            {
                AddSteps(board, piece, moves);
                if (moves.Count > 0)
                {
                    return false;
                }
                if (!seen.Add(piece))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lines each side up on its home row, scanning from that row outwards in the order the view
        /// animates, so the k-th tower found takes the k-th field from the chosen edge.
        /// </summary>
        private static void Reorder(Board board, bool left)
        {
            var targets = new List<KeyValuePair<Piece, Position>>();
            foreach (var black in new[] { true, false })
            {
                var row = black ? 0 : Board.Size - 1;
                var ascending = black != left;
                var index = 0;
                for (int i = 0; i < Board.Size; i++)
                {
                    var y = black ? i : Board.Size - 1 - i;
                    for (int j = 0; j < Board.Size; j++)
                    {
                        var x = ascending ? j : Board.Size - 1 - j;
                        var piece = board.At(x, y);
                        if (piece == null || piece.BelongsToBlack != black)
                        {
                            continue;
                        }
                        targets.Add(new KeyValuePair<Piece, Position>(piece, new Position(ascending ? index : Board.Size - 1 - index, row)));
                        index++;
                    }
                }
            }
            foreach (var column in board.BoardPositions)
            {
                Array.Clear(column, 0, column.Length);
            }
            foreach (var target in targets)
            {
                target.Key.Position = target.Value;
                board.BoardPositions[target.Value.X][target.Value.Y] = target.Key;
            }
            board.BlackWon = null;
            board.PieceToMove = null;
            board.MustPass = false;
            board.LastMoverBlack = null;
        }
    }
}
