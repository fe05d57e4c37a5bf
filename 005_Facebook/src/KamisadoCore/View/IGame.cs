using System;
using KamisadoCore.Controller;
using KamisadoCore.Model;
using KamisadoCore.Model.Interfaces;

namespace KamisadoCore.View
{
    /// <summary>
    /// A game as the board view drives it. AnimateMove hands over each move with the action that
    /// applies it; the board does not change until that action runs.
    /// </summary>
    public interface IGame : IDisposable
    {
        event Action<bool> GameOver;
        event Action<IMove, Action> AnimateMove;
        event Action<bool> ActivePlayerChanged;
        GameStateInfo Info { get; }
        int Id { get; }
        GameType Type { get; }
        GameState GameState { get; }
        Board Board { get; }
        PlayerBase Black { get; }
        PlayerBase White { get; }
        PlayerBase ActivePlayer { get; }
        bool IsBlackPlayer(PlayerBase player);
        void StartGame();
    }
}
