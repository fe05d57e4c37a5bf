using System.Linq;
using Evolution.Multiplayer;
using Evolution.Webservice.Enums;
using Game.Tests.Web;
using KamisadoCore.Model;
using KamisadoCore.Services;
using Xunit;

namespace Game.Tests.Ranking
{
    /// <summary>Web test whose players finish online matches through the client's session calls.</summary>
    public abstract class RankingTest : WebTest
    {
        protected RankingTest()
        {
            Server.Store.AddPlace("80331", "Munich", "Bavaria", "DE", 48.14, 11.58);
            Server.Store.AddPlace("90402", "Nuremberg", "Bavaria", "DE", 49.45, 11.08);
            Server.Store.AddPlace("10115", "Berlin", "Berlin", "DE", 52.53, 13.38);
        }

        /// <summary>
        /// The challenger (white) challenges, the opponent accepts and uploads the final scores; equal scores are
        /// reported as a draw.
        /// </summary>
        protected static void Finish(Client challenger, Client opponent, int challengerScore, int opponentScore)
        {
            var challenging = new GameSessionService<GameStateInfo>(challenger.Manager);
            var answering = new GameSessionService<GameStateInfo>(opponent.Manager);
            Assert.Equal(ChallengeUserResponseCode.OK, Wait<ChallengeUserResponseCode>(back => challenging.ChallengeUser(opponent.Manager.UserId, back)));
            var pending = Wait<GameSessionResponse<GameStateInfo>[]>(back => answering.GetAllGameSessions(back))
                .Single(s => s.Status == GameSessionStatus.PendingAgreement && s.OpponentId == challenger.Manager.UserId);
            var session = Wait<GameSession<GameStateInfo>>(back => answering.ReplyChallenge(pending.SessionId, true, back));
            session.PayLoad = new GameStateInfoFactory().CreateInstance(session);
            session.PayLoad.GameConfig.WhitePlayer.Score = challengerScore;
            session.PayLoad.GameConfig.BlackPlayer.Score = opponentScore;
            if (challengerScore == opponentScore)
                session.Status = SessionStatus.Draw;
            Assert.True(Wait<bool>(back => answering.UpdateSession(session, back)));
        }
    }
}
