using System;
using System.Collections.Generic;
using System.Linq;
using KamisadoCore.Controller;
using KamisadoCore.Model;
using KamisadoCore.Model.Enums;
using KamisadoCore.Model.Interfaces;
using KamisadoCore.Model.Moves;

namespace Game.Tests.Core
{
    using Game = KamisadoCore.Controller.Game;

    /// <summary>
    /// Drives a Game as BoardViewController does: a move is applied when its animation ends (Run);
    /// events are recorded in order.
    /// </summary>
    public abstract class CoreTest : EngineTest
    {
        protected readonly List<string> Events = new List<string>();
        protected IMove LastMove;
        private readonly Queue<Action> _animations = new Queue<Action>();

        protected Game Start(BoardStateInfo board, PlayerType black, PlayerType white, AiStrength strength = AiStrength.Medium)
        {
            var info = new GameStateInfo(1)
            {
                CurrentBoardState = board,
                GameConfig = new GameConfig
                {
                    BlackPlayer = new PlayerInfo { Type = black, Strength = strength },
                    WhitePlayer = new PlayerInfo { Type = white, Strength = strength },
                    MaxScore = 3
                },
                Type = GameType.AI
            };
            var game = new Game(info, false);
            game.AnimateMove += (move, apply) =>
            {
                LastMove = move;
                Events.Add(move.Type.ToString());
                _animations.Enqueue(apply);
            };
            game.ActivePlayerChanged += black => Events.Add(black ? "black" : "white");
            game.GameOver += blackWon => Events.Add(blackWon ? "over black" : "over white");
            game.StartGame();
            return game;
        }

        protected void Run()
        {
            while (_animations.Count > 0) _animations.Dequeue()();
        }

        /// <summary>
        /// The human on turn picks the tower on (x, y) and the field (toX, toY): the offered move if
        /// there is one, as FieldSelected does, else a plain Move. True if the game took it.
        /// </summary>
        protected bool Play(Game game, int x, int y, int toX, int toY)
        {
            var count = Events.Count;
            var piece = game.Board.BoardPositions[x][y];
            var to = new Position(toX, toY);
            var move = piece.GetPossibleMoves(game.Board, false).FirstOrDefault(m => m.EndPosition == to) ?? new Move(game.Board, piece, to);
            move.State = game.Board;
            ((Player)game.ActivePlayer).ChoseMove(move);
            Run();
            return Events.Count > count;
        }
    }
}
