/*
 * Picks moves by depth-limited minimax with alpha-beta pruning over cloned boards. OnTurn
 * snapshots the board and game version and sets MakeMove. ChooseNormalMove then claims the turn
 * with a compare-exchange, searches, and delivers the move through the creating thread's context.
 * The move is submitted only if the state is still Thinking, so a Stop during the search discards
 * the result. Leaves are scored by open lines, and wins by a large constant adjusted by the
 * remaining depth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using KamisadoCore.Model;
using KamisadoCore.Model.Interfaces;
using KamisadoCore.Model.Rules;

namespace KamisadoCore.AI
{
    /// <summary>
    /// Computer player. On its turn State becomes MakeMove; ChooseNormalMove then searches a copy of
    /// the board (it may run off the main thread) and hands the move to the game on the thread that
    /// created the player. It looks ahead depth moves within the current round.
    /// </summary>
    public class CleverAi : PlayerBase
    {
        private const int Win = 100000;

        private readonly int _depth;
        /// <summary>
        /// Captured at construction; when it is null the move is delivered on whatever thread
        /// searched.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private int _state;
        private Board _board;
        private int _version;

        internal CleverAi(int depth)
        {
            _depth = depth;
        }

        public AIState State
        {
            get { return (AIState)Volatile.Read(ref _state); }
        }

        /// <summary>
        /// Does nothing unless State is MakeMove, so calls that overlap are harmless.
        /// </summary>
        public void ChooseNormalMove()
        {
            if (Interlocked.CompareExchange(ref _state, (int)AIState.Thinking, (int)AIState.MakeMove) != (int)AIState.MakeMove)
            {
                return;
            }
            var move = Choose(_board);
            var version = _version;
            Action deliver = () =>
            {
                // If Stop or a new OnTurn changed the state during the search, this exchange fails
                // and the move is dropped.
                if (Interlocked.CompareExchange(ref _state, (int)AIState.Idle, (int)AIState.Thinking) == (int)AIState.Thinking)
                {
                    Game.Submit(this, move, version);
                }
            };
            if (_context == null || SynchronizationContext.Current == _context)
            {
                deliver();
            }
            else
            {
                _context.Post(_ => deliver(), null);
            }
        }

        internal override void OnTurn()
        {
            // The search works on this clone, so the live board may change while it runs.
            _board = Game.Board.Clone();
            _version = Game.Version;
            Volatile.Write(ref _state, (int)AIState.MakeMove);
        }

        internal override void Stop()
        {
            Volatile.Write(ref _state, (int)AIState.Idle);
        }

        internal virtual IMove Choose(Board board)
        {
            IMove best = null;
            var alpha = int.MinValue;
            foreach (var move in MoveRules.GetAllMoves(board))
            {
                // At the root only alpha rises and beta stays int.MaxValue, so no root move is
                // pruned. The first move is always taken, and on ties the earlier move is kept.
                var value = Value(Play(board, move), _depth - 1, alpha, int.MaxValue);
                if (best == null || value > alpha)
                {
                    best = move;
                    alpha = value;
                }
            }
            return best;
        }

        internal static Board Play(Board board, IMove move)
        {
            var next = board.Clone();
            MoveRules.Apply(next, move);
            return next;
        }

        private int Value(Board board, int depth, int alpha, int beta)
        {
            if (board.BlackWon.HasValue)
            {
                // Adding the remaining depth favours quicker wins and slower losses: a win found
                // with depth 3 left scores 100003, and one with depth 1 left scores 100001.
                return board.BlackWon.Value == IsBlack ? Win + depth : -Win - depth;
            }
            // At depth 0 the empty list sends the board straight to Evaluate, as does a position
            // with no legal moves.
            var moves = depth > 0 ? MoveRules.GetAllMoves(board) : new List<IMove>();
            if (moves.Count == 0)
            {
                return Evaluate(board);
            }
            // Max or min is chosen from whose turn the board reports, not from depth parity.
            var maximize = board.IsBlacksTurn == IsBlack;
            foreach (var move in moves)
            {
                var value = Value(Play(board, move), depth - 1, alpha, beta);
                if (maximize) alpha = Math.Max(alpha, value);
                else beta = Math.Min(beta, value);
                if (alpha >= beta)
                {
                    break;
                }
            }
            return maximize ? alpha : beta;
        }

        /// <summary>
        /// Towers with an open line to the opponent's home row, own minus opponent's.
        /// </summary>
        private int Evaluate(Board board)
        {
            var value = 0;
            foreach (var piece in board.Pieces[0].Concat(board.Pieces[1]))
            {
                var threats = MoveRules.OpenLines(board, piece);
                // Example: own towers with 2 and 1 open lines against an opponent tower with 3
                // give 0.
                value += piece.BelongsToBlack == IsBlack ? threats : -threats;
            }
            return value;
        }
    }
}
