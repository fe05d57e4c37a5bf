using System.Linq;
using System.Text.RegularExpressions;
using Evolution.Multiplayer;
using Evolution.Webservice.Enums;
using KamisadoCore.AI;
using KamisadoCore.Model;
using KamisadoCore.Model.Enums;
using KamisadoCore.Model.Moves;
using KamisadoCore.Services;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using Color = KamisadoCore.Model.Color;

namespace Game.Tests.Core
{
    public class RuleTests : CoreTest
    {
        /// <summary>
        /// Layout tokens: side (B/W), x,y, colour initial (n = brown), optional sumo teeth, then * for the
        /// forced tower or ? for the asked tower when the side to move (white) may choose. Expected:
        /// the end fields of the asked tower's moves, P marking a push.
        /// </summary>
        [Theory]
        [InlineData("W0,1o*", "0,0 1,0")]                       // left edge, one row from the goal
        [InlineData("B7,6o* W0,7n", "6,7 7,7")]                // right edge, black moves up
        [InlineData("W3,3o* B3,1r W2,2b", "3,2 4,2 5,1 6,0")]  // paths end before any tower
        [InlineData("W3,7o2*", "0,4 1,5 2,6 3,4 3,5 3,6 4,6 5,5 6,4")] // double sumo: three fields
        [InlineData("W0,1o* B0,0r B1,0b", "0,1")]              // blocked: zero move only
        [InlineData("W0,2o1* B0,1r", "0,1P 1,1 2,0")]           // sumo pushes a tower
        [InlineData("W0,1o1* B0,0r", "1,0")]                   // no push off the board
        [InlineData("W0,2o1* B0,1r1", "1,1 2,0")]              // no push of an equal sumo
        [InlineData("W0,2o1* W0,1r", "1,1 2,0")]               // no push of an own tower
        [InlineData("W0,3o1* B0,2r B0,1b", "1,2 2,1 3,0")]      // a sumo pushes one tower only
        [InlineData("W0,3o2* B0,2r B0,1b", "0,2P 1,2 2,1 3,0")] // a double sumo pushes two
        [InlineData("W0,1o? W5,5r*", "")]                      // only the forced tower moves
        [InlineData("B0,1o? W5,5r", "")]                       // white begins a free choice
        public void Moves_OfATower(string layout, string expected)
        {
            var colours = "obvpyrgn";
            Piece asked = null, forced = null;
            var pieces = layout.Split(' ').Select(token =>
            {
                var m = Regex.Match(token, @"([BW])(\d),(\d)([a-z])(\d?)([*?]?)");
                var piece = new Piece(m.Groups[1].Value == "B", new Position(int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value)),
                    (Color)(colours.IndexOf(m.Groups[4].Value[0]) + 1), m.Groups[5].Value == "" ? 0 : int.Parse(m.Groups[5].Value));
                if (m.Groups[6].Value == "?" || (m.Groups[6].Value == "*" && asked == null)) asked = piece;
                if (m.Groups[6].Value == "*") forced = piece;
                return piece;
            }).ToArray();
            var game = Start(new BoardStateInfo { PieceToMove = forced, Pieces = pieces }, PlayerType.Human, PlayerType.Human);

            var moves = asked.GetPossibleMoves(game.Board, false);
            Assert.Equal(expected, string.Join(" ", moves.Select(x => x.EndPosition.X + "," + x.EndPosition.Y + (x.Type == MoveType.PushMove ? "P" : "")).OrderBy(x => x)));
        }

        [Theory]
        [InlineData(AiStrength.Easy)]
        [InlineData(AiStrength.Medium)]
        public void CleverAi_OnMakeMove_ChoosesALegalMoveAndTakesTheWinningOne(AiStrength strength)
        {
            // White's brown tower stands on (0, 3); its diagonal to (3, 0) is free.
            var board = new BoardStateInfoFactory().CreateInstance();
            board.Pieces.Single(p => !p.BelongsToBlack && p.Position.X == 0).Position = new Position(0, 3);
            board.Pieces.Single(p => p.BelongsToBlack && p.Position.X == 3).Position = new Position(3, 4);
            var game = Start(board, PlayerType.Human, PlayerType.AI, strength: strength);
            var ai = (CleverAi)game.White;

            Assert.Equal(AIState.MakeMove, ai.State);
            ai.ChooseNormalMove();
            Assert.Equal(AIState.Idle, ai.State);
            Assert.Contains(LastMove.Piece.GetPossibleMoves(game.Board, false), m => m.EndPosition == LastMove.EndPosition);
            Assert.Equal(new Position(3, 0), LastMove.EndPosition);
            Run();
            Assert.Equal(1, game.White.Score);
        }

        [Fact]
        public void OnlyTheForcedTowerMoves_AndADeadlockLosesTheRoundOfThePlayerWhoLedIntoIt()
        {
            // White's orange tower goes to (4, 4); both orange towers are then blocked.
            var game = Start(JsonConvert.DeserializeObject<BoardStateInfo>(((TextAsset)Resources.Load("DeadlockBoardInfo")).text), PlayerType.Human, PlayerType.Human);
            Assert.False(Play(game, 0, 7, 0, 6));
            Assert.True(Play(game, 1, 7, 4, 4));
            Assert.True(Play(game, 0, 0, 0, 0));
            Assert.Equal(new[] { "NormalMove", "black", "NormalMove", "white", "ReorderMove", "white" }, Events);
            Assert.Equal(1, game.Black.Score);
        }

        [Theory]
        [InlineData(2, 2, SessionStatus.Draw)]
        [InlineData(3, 1, SessionStatus.Won)]
        [InlineData(0, 3, SessionStatus.Lost)]
        public void FinishedSession_IsWonLostOrTiedByTheFinalScores(int mine, int theirs, SessionStatus expected)
        {
            var me = new PlayerInfo { Id = 4, Score = mine };
            var info = new GameStateInfo(1)
            {
                GameConfig = new GameConfig { BlackPlayer = new PlayerInfo { Id = 9, Score = theirs }, WhitePlayer = me },
                MyPlayerInfo = me
            };
            Assert.Equal(expected, info.GetStatus(GameSessionStatus.Ended, false, false, false));
            Assert.Equal(SessionStatus.UserGaveUp, info.GetStatus(GameSessionStatus.Ended, true, false, false));
        }
    }
}
