/*
 * Runs one match between two PlayerBase objects on a live Board rebuilt from the saved
 * GameStateInfo. A player hands a move to Submit, which checks it against MoveRules and passes the
 * legal copy to Raise. Raise stores it as the pending move and gives AnimateMove a callback that
 * applies it at most once. Apply updates the board, scores, Info and Version, then either ends the
 * match through GameOver or calls NextTurn. NextTurn raises reorder and pass moves itself and
 * otherwise asks the active player. StartGame must run before any move is accepted, and Dispose
 * blocks everything after it.
 */
using System;
using System.Linq;
using KamisadoCore.AI;
using KamisadoCore.Model;
using KamisadoCore.Model.Enums;
using KamisadoCore.Model.Interfaces;
using KamisadoCore.Model.Moves;
using KamisadoCore.Model.Rules;
using KamisadoCore.Serialization;
using KamisadoCore.View;

namespace KamisadoCore.Controller
{
    /// <summary>
    /// Runs a match. Every move, whoever makes it, is raised with AnimateMove and applied only when
    /// the listener calls the action it gets; a game nobody listens to drops its moves. After each
    /// applied move Info holds the current state.
    /// </summary>
    public class Game : IGame
    {
        /// <summary>
        /// Only one move waits for its animation at a time. Submit refuses new moves while this is
        /// set, and the callback compares against it so that a cleared or replaced move is not
        /// applied.
        /// </summary>
        private IMove _pending;
        private bool _started;
        private bool _disposed;

        /// <summary>
        /// With tutorial set, a computer player is the simple tutorial's scripted opponent.
        /// </summary>
        public Game(GameStateInfo info, bool tutorial)
        {
            Info = info;
            if (info.State == GameState.Over)
            {
                // A finished match is played again from the start.
                info.State = GameState.Running;
                info.GameConfig.BlackPlayer.Score = 0;
                info.GameConfig.WhitePlayer.Score = 0;
            }
            // The Board constructor derives whose turn it is, and any round win whose reordering
            // is still due, from the tower positions in the snapshot.
            Board = BoardStateConverter.ToBoard(info.CurrentBoardState);
            Black = CreatePlayer(info.GameConfig.BlackPlayer, true, tutorial);
            White = CreatePlayer(info.GameConfig.WhitePlayer, false, tutorial);
        }

        public event Action<bool> GameOver;
        public event Action<IMove, Action> AnimateMove;
        public event Action<bool> ActivePlayerChanged;

        public GameStateInfo Info { get; private set; }

        public int Id
        {
            get { return Info.Id; }
        }

        public GameType Type
        {
            get { return Info.Type; }
        }

        public GameState GameState
        {
            get { return Info.State; }
        }

        public Board Board { get; private set; }
        public PlayerBase Black { get; private set; }
        public PlayerBase White { get; private set; }

        public PlayerBase ActivePlayer
        {
            get { return Board.IsBlacksTurn ? Black : White; }
        }

        /// <summary>
        /// Counts applied moves, so a computer's late answer to an older position can be dropped.
        /// </summary>
        internal int Version { get; private set; }

        public bool IsBlackPlayer(PlayerBase player)
        {
            return player == Black;
        }

        public void StartGame()
        {
            // A second call, or a call after Dispose, does nothing, so the first NextTurn happens
            // only once.
            if (_started || _disposed)
            {
                return;
            }
            _started = true;
            NextTurn();
        }

        public void Dispose()
        {
            // Clearing _pending makes any animation callback still outstanding return without
            // applying its move.
            _disposed = true;
            _pending = null;
            Black.Stop();
            White.Stop();
        }

        /// <summary>
        /// Takes a move of the player on turn if it is legal now; anything else is ignored.
        /// </summary>
        internal bool Submit(PlayerBase player, IMove move)
        {
            if (_disposed || !_started || _pending != null || Info.State == GameState.Over || player != ActivePlayer || move == null || move.Piece == null)
            {
                return false;
            }
            // The move is matched by type and end field among the legal moves of its tower. The
            // matched legal instance is raised, not the caller's object.
            var legal = MoveRules.GetMoves(Board, move.Piece).FirstOrDefault(m => m.Type == move.Type && m.EndPosition == move.EndPosition);
            if (legal == null)
            {
                return false;
            }
            Raise(legal);
            return true;
        }

        internal void Submit(PlayerBase player, IMove move, int version)
        {
            // Version counts applied moves. An answer worked out while Version was 5 is dropped
            // once another move has made it 6.
            if (version == Version)
            {
                Submit(player, move);
            }
        }

        private PlayerBase CreatePlayer(PlayerInfo info, bool black, bool tutorial)
        {
            PlayerBase player;
            switch (info.Type)
            {
                case PlayerType.AI:
                    // The tutorial flag overrides the strength. Easy gives the random player, Hard
                    // passes 4 to CleverAi, and any other strength passes 2.
                    player = tutorial ? new SimpleTutorialAi()
                        : info.Strength == AiStrength.Easy ? new RandomTurnPlayer()
                        : new CleverAi(info.Strength == AiStrength.Hard ? 4 : 2);
                    break;
                case PlayerType.Deadlock:
                    player = new DeadlockTutorialAi();
                    break;
                case PlayerType.SumoWrestler:
                    player = new SumoTutorialAi();
                    break;
                case PlayerType.OnlineOpponent:
                    player = new RemotePlayer();
                    break;
                default:
                    player = new Player();
                    break;
            }
            // The saved score is handed over, so a resumed match keeps its points.
            player.Attach(this, black, info.Score);
            return player;
        }

        private void Raise(IMove move)
        {
            // With no listener the move is dropped and _pending stays clear, so the game simply
            // waits.
            if (AnimateMove == null)
            {
                return;
            }
            _pending = move;
            var applied = false;
            AnimateMove(move, () =>
            {
                // The applied flag ignores a repeated call. The other checks ignore a call after
                // Dispose, after another move took the pending slot, or after the listener was
                // removed.
                if (applied || _disposed || _pending != move || AnimateMove == null)
                {
                    return;
                }
                applied = true;
                _pending = null;
                Apply(move);
            });
        }

        private void Apply(IMove move)
        {
            // Version rises before the board changes, so any Submit stamped with the old version
            // is refused.
            Version++;
            // A positive result means the move won a round, and Board.BlackWon then names the
            // winner.
            var points = MoveRules.Apply(Board, move);
            if (points > 0)
            {
                var winner = Board.BlackWon.Value ? Black : White;
                winner.AddScore(points);
                // For example, with MaxScore 3, a winner at 2 who gains 1 point reaches 3 and ends
                // the match.
                if (winner.Score >= Info.GameConfig.MaxScore)
                {
                    Info.State = GameState.Over;
                }
            }
            // Info is written back after every move so that it always matches the live board and
            // scores.
            Info.CurrentBoardState = BoardStateConverter.ToInfo(Board);
            Info.GameConfig.BlackPlayer.Score = Black.Score;
            Info.GameConfig.WhitePlayer.Score = White.Score;
            if (Info.State == GameState.Over)
            {
                Black.Stop();
                White.Stop();
                var gameOver = GameOver;
                if (gameOver != null) gameOver(Board.BlackWon.Value);
                return;
            }
            var changed = ActivePlayerChanged;
            if (changed != null) changed(Board.IsBlacksTurn);
            NextTurn();
        }

        /// <summary>
        /// A won round is followed by the reordering, a push by the pushed player's lost turn; otherwise
        /// the player on turn is told.
        /// </summary>
        private void NextTurn()
        {
            if (_disposed || Info.State == GameState.Over)
            {
                return;
            }
            if (Board.BlackWon.HasValue)
            {
                // The reordering after a won round is raised by the game itself, not by a player.
                Raise(new ReorderMove(Board, false));
            }
            else if (Board.MustPass)
            {
                // The first move MoveRules gives for the pushed tower is raised as its owner's
                // lost turn.
                Raise(MoveRules.GetMoves(Board, Board.PieceToMove)[0]);
            }
            else
            {
                ActivePlayer.OnTurn();
            }
        }
    }
}
