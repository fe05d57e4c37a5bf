using System.Linq;
using Evolution;
using Evolution.Interfaces;
using Evolution.Multiplayer;
using Evolution.Webservice.Enums;
using KamisadoCore;
using KamisadoCore.AI;
using KamisadoCore.Model;
using KamisadoCore.Model.Enums;
using KamisadoCore.Services;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using Color = KamisadoCore.Model.Color;

namespace Game.Tests.Core
{
    using Game = KamisadoCore.Controller.Game;

    public class GameTests : CoreTest
    {
        [Fact]
        public void LocalGame_ForcedTowerMovesToLegalFields_HomeRowScores_TargetScoreEndsTheMatch()
        {
            var game = Start(null, PlayerType.Human, PlayerType.Human, maxScore: 1);
            var whiteScore = 0;
            game.White.ScoreChanged += score => whiteScore = score;

            Assert.Same(game.White, game.ActivePlayer);
            Assert.False(Play(game, 5, 7, 4, 7));
            Assert.True(Play(game, 5, 7, 5, 2));
            Assert.Same(game.Board.BoardPositions[7][0], game.Board.PieceToMove);
            Assert.False(Play(game, 0, 0, 0, 3));
            Assert.False(Play(game, 7, 0, 5, 2));
            Assert.True(Play(game, 7, 0, 7, 4));
            Assert.True(Play(game, 4, 7, 3, 6));
            Assert.True(Play(game, 1, 0, 1, 3));
            Assert.True(Play(game, 5, 2, 7, 0));

            Assert.Equal(new[] { "NormalMove", "over white" }, Events.Skip(Events.Count - 2));
            Assert.Equal(1, whiteScore);
            Assert.Equal(1, game.Info.GameConfig.WhitePlayer.Score);
            Assert.Equal(GameState.Over, game.GameState);
            Assert.Equal(GameState.Over, game.Info.State);
            Assert.Equal(1, game.Board.BoardPositions[7][0].Sumoness);
            Assert.False(Play(game, 3, 6, 3, 5));
        }

        [Theory]
        [InlineData(AiStrength.Easy)]
        [InlineData(AiStrength.Medium)]
        [InlineData(AiStrength.Hard)]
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
        public void SumoPush_CostsThePushedPlayerATurn_ThenTheRoundIsWonAndTowersAreReordered()
        {
            var game = Start(Layout(W(3, 4, Color.pink, 1), B(3, 3, Color.red), W(6, 1, Color.red), W(1, 6, Color.blue),
                B(0, 0, Color.orange), B(5, 5, Color.green)), PlayerType.Human, PlayerType.Human);

            Assert.True(Play(game, 3, 4, 3, 3));
            Assert.Equal(new[] { "PushMove", "black", "SumoPush", "white" }, Events);
            Assert.True(game.Board.BoardPositions[3][2].BelongsToBlack);
            Assert.Equal(new Position(6, 1), game.Board.PieceToMove.Position);

            Assert.True(Play(game, 6, 1, 6, 0));
            Assert.Equal(new[] { "NormalMove", "black", "ReorderMove", "black" }, Events.Skip(4));
            Assert.Equal(1, game.White.Score);
            string Row(int y, bool black) => string.Join(" ", game.Board.Pieces[black ? 0 : 1].Where(p => p.Position.Y == y).OrderBy(p => p.Position.X).Select(p => p.Position.X + ":" + p.Color + p.Sumoness));
            Assert.Equal("0:orange0 1:red0 2:green0", Row(0, true));
            Assert.Equal("5:red1 6:pink1 7:blue0", Row(7, false));
            Assert.True(game.Board.IsBlacksTurn);
            Assert.Null(game.Board.PieceToMove);
            Assert.Null(game.Board.BlackWon);
        }

        [Fact]
        public void ZeroMove_PassesTheColourUnderTheTower_AndADeadlockLosesTheRound()
        {
            var game = Start(Layout(B(0, 0, Color.orange), W(0, 1, Color.blue), W(1, 1, Color.violet), W(5, 5, Color.orange)),
                PlayerType.Human, PlayerType.Human);
            var only = game.Board.PieceToMove.GetPossibleMoves(game.Board, false).Single();
            Assert.True(only.IsTrivial);
            Assert.True(Play(game, 0, 0, 0, 0));
            Assert.Equal(new Position(5, 5), game.Board.PieceToMove.Position);
            Assert.Null(game.Board.BlackWon);

            // White's orange tower goes to (4, 4); both orange towers are then blocked.
            Events.Clear();
            game = Start(JsonConvert.DeserializeObject<BoardStateInfo>(((TextAsset)Resources.Load("DeadlockBoardInfo")).text), PlayerType.Human, PlayerType.Human);
            Assert.True(Play(game, 1, 7, 4, 4));
            Assert.True(Play(game, 0, 0, 0, 0));
            Assert.Equal(new[] { "NormalMove", "black", "NormalMove", "white", "ReorderMove", "white" }, Events);
            Assert.Equal(1, game.Black.Score);
        }

        [Theory]
        [InlineData(null, PlayerType.AI, true, 1, "h5,7>5,2 a7,0>7,4 h4,7>3,6 a1,0>1,3 h5,2>7,0", 4, "over white")]
        [InlineData("DeadlockBoardInfo", PlayerType.Deadlock, true, 1, "h1,7>4,4 a0,0>0,0", 1, "over black")]
        [InlineData("SumoBoardInfo", PlayerType.SumoWrestler, false, 2,
            "h2,1>3,0 a7,0>7,4 h0,7>0,4 a4,0>4,1 h4,7>4,3 a3,0>0,3 h0,4>0,3 h2,7>2,1 a2,0>3,1 h2,1>3,0", 11, "over white")]
        public void TutorialAis_PlayTheirScriptOnTheTutorialBoards(string resource, PlayerType opponent, bool tutorial, int maxScore,
            string script, int playerChanges, string end)
        {
            var board = resource == null ? null : JsonConvert.DeserializeObject<BoardStateInfo>(((TextAsset)Resources.Load(resource)).text);
            var white = opponent == PlayerType.SumoWrestler ? PlayerType.SumoWrestlerWithHint : PlayerType.HumanWithHint;
            var game = Start(board, opponent, white, maxScore, tutorial);
            var ai = (CleverAi)game.Black;
            foreach (var step in script.Split(' '))
            {
                var c = step.Substring(1).Split(',', '>').Select(int.Parse).ToArray();
                if (step[0] == 'h')
                {
                    Assert.True(Play(game, c[0], c[1], c[2], c[3]), step);
                    continue;
                }
                Assert.Equal(AIState.Idle, ai.State);
                if (ai is SimpleTutorialAi) ((SimpleTutorialAi)ai).DoMove();
                else if (ai is SumoTutorialAi) ((SumoTutorialAi)ai).DoMove();
                else ((DeadlockTutorialAi)ai).DoMove();
                Assert.Equal(new Position(c[0], c[1]), LastMove.Piece.Position);
                Assert.Equal(new Position(c[2], c[3]), LastMove.EndPosition);
                Run();
            }
            Assert.Equal(playerChanges, Events.Count(e => e == "black" || e == "white"));
            Assert.Equal(end, Events.Last());
        }

        [Fact]
        public void SaveGameService_StoresListsLoadsIntoAGameThatGoesOn_AndDeletes()
        {
            var game = Start(null, PlayerType.AI, PlayerType.Human);
            Assert.True(Play(game, 5, 7, 5, 2));
            // As SaveGameCommand builds it.
            new SaveGameService(new PlayerPrefRepositoryS<GameStateInfo>("SaveGames", new Fullserializer())).Savegame(new GameStateInfo(game.Id)
            {
                CurrentBoardState = new BoardStateInfo { PieceToMove = game.Board.PieceToMove, Pieces = game.Board.Pieces[0].Concat(game.Board.Pieces[1]).ToArray() },
                GameConfig = game.Info.GameConfig,
                State = game.GameState,
                TimeStamp = 1
            });

            var service = new SaveGameService(new PlayerPrefRepositoryS<GameStateInfo>("SaveGames", new Fullserializer()));
            var resumed = Start(new Game(service.GetSavedGames().Single(x => x.Id == 1), false));
            Assert.IsType<CleverAi>(resumed.Black);
            Assert.Same(resumed.Black, resumed.ActivePlayer);
            Assert.Equal(new Position(7, 0), resumed.Board.PieceToMove.Position);
            Assert.Equal(game.Board.Pieces.SelectMany(p => p).Select(p => p.ToString()), resumed.Board.Pieces.SelectMany(p => p).Select(p => p.ToString()));
            ((CleverAi)resumed.Black).ChooseNormalMove();
            Run();
            Assert.False(resumed.Board.IsBlacksTurn);

            service.Delete(1);
            Assert.Empty(new SaveGameService(new PlayerPrefRepositoryS<GameStateInfo>("SaveGames", new Fullserializer())).GetSavedGames());
        }

        [Fact]
        public void OnlinePayload_IsBuiltForTheSession_AndSurvivesTheServerRoundTrip()
        {
            var session = new GameSession<GameStateInfo> { Id = 7, MyId = 10, MyName = "me", MyOpponentId = 20, MyOpponentsName = "you", UserInitiatedChallenge = true };
            var info = new GameStateInfoFactory().CreateInstance(session);
            Assert.Equal(10, info.GameConfig.WhitePlayer.Id);
            Assert.Equal(20, info.GameConfig.BlackPlayer.Id);
            var game = Start(new Game(info, false));
            Assert.True(Play(game, 5, 7, 5, 2));

            // GameSessionService re-serialises the server's answer before it reads it.
            var json = JsonConvert.SerializeObject(new GameSessionResponse<GameStateInfo> { Data = game.Info, SessionId = 7, Status = GameSessionStatus.Running });
            var received = new GameSession<GameStateInfo>(JsonConvert.DeserializeObject<GameSessionResponse<GameStateInfo>>(json));
            Assert.Equal(SessionStatus.WaitingForOpponentsTurn, received.Status);
            Assert.Equal("you", received.PayLoad.OpponentPlayerInfo.Name);
            Assert.True(received.PayLoad.GameConfig.WhitePlayer.Equals(received.PayLoad.MyPlayerInfo));
            var resumed = new Game(received.PayLoad, false);
            Assert.True(resumed.Board.IsBlacksTurn);
            Assert.Equal(new Position(7, 0), resumed.Board.PieceToMove.Position);
            Assert.Equal(new Position(5, 2), resumed.Board.BoardPositions[5][2].Position);
        }
    }
}
