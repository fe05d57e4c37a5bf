using System;
using KamisadoCore.Controller;

namespace KamisadoCore.Model
{
    /// <summary>
    /// One side of a game. The Game tells it when it is its turn.
    /// </summary>
    public abstract class PlayerBase
    {
        public int Score { get; private set; }

        /// <summary>
        /// Raised with the new total.
        /// </summary>
        public event Action<int> ScoreChanged;

        internal Game Game { get; private set; }
        internal bool IsBlack { get; private set; }

        internal void Attach(Game game, bool isBlack, int score)
        {
            Game = game;
            IsBlack = isBlack;
            Score = score;
        }

        internal void AddScore(int points)
        {
            Score += points;
            var handler = ScoreChanged;
            if (handler != null) handler(Score);
        }

        internal virtual void OnTurn()
        {
        }

        internal virtual void Stop()
        {
        }
    }
}
