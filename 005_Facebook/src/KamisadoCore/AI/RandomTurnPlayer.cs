using System;
using System.Linq;
using KamisadoCore.Model;
using KamisadoCore.Model.Interfaces;
using KamisadoCore.Model.Rules;

namespace KamisadoCore.AI
{
    /// <summary>
    /// The easy computer player: it takes a move that wins the round at once, otherwise a random one.
    /// </summary>
    public class RandomTurnPlayer : CleverAi
    {
        private readonly Random _random = new Random();

        internal RandomTurnPlayer() : base(1)
        {
        }

        internal override IMove Choose(Board board)
        {
            var moves = MoveRules.GetAllMoves(board);
            var winning = moves.FirstOrDefault(m => Play(board, m).BlackWon == IsBlack);
            return winning ?? (moves.Count == 0 ? null : moves[_random.Next(moves.Count)]);
        }
    }
}
