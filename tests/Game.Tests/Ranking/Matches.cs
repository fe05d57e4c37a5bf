using System.Linq;
using Evolution.Multiplayer;
using Evolution.Webservice;
using Evolution.Webservice.Enums;
using Evolution.Webservice.Interfaces;
using KamisadoCore.Model;
using KamisadoCore.Services;
using UnityEngine;
using Xunit;
using static Game.Tests.EngineTest;

namespace Game.Tests.Ranking
{
    /// <summary>Places on the game server stand-in, and players who register and finish online matches through the client's own calls.</summary>
    public static class Matches
    {
        public static void AddPlaces(GameServer.Store store)
        {
            // Two Bavarian postcodes and one in Berlin give the state and city rankings players
            // both inside and outside each region.
            store.AddPlace("80331", "Munich", "Bavaria", "DE", 48.14, 11.58);
            store.AddPlace("90402", "Nuremberg", "Bavaria", "DE", 49.45, 11.08);
            store.AddPlace("10115", "Berlin", "Berlin", "DE", 52.53, 13.38);
        }

        public static void Register(IUserAuthorization auth, string name, string zipcode)
        {
            // Every player gets the password "secret" and a mail address built from the name, in
            // country DE. Any answer but Success fails the test.
            Assert.Equal(RegistrationResponse.Success, Answer<RegistrationResponse>(back => auth.RegisterUser(name, "secret", name + "@example.com", "DE", zipcode, back)));
        }

        /// <summary>
        /// The challenger (white) challenges, the opponent accepts and uploads the final scores; equal scores are
        /// reported as a draw.
        /// </summary>
        public static void Finish(IWebserviceManager challenger, IWebserviceManager opponent, int challengerScore, int opponentScore)
        {
            var challenging = new GameSessionService<GameStateInfo>(challenger);
            var answering = new GameSessionService<GameStateInfo>(opponent);
            Assert.Equal(ChallengeUserResponseCode.OK, Answer<ChallengeUserResponseCode>(back => challenging.ChallengeUser(opponent.UserId, back)));
            // Single demands exactly one pending challenge from this challenger in the opponent's
            // session list.
            var pending = Answer<GameSessionResponse<GameStateInfo>[]>(back => answering.GetAllGameSessions(back))
                .Single(s => s.Status == GameSessionStatus.PendingAgreement && s.OpponentId == challenger.UserId);
            var session = Answer<GameSession<GameStateInfo>>(back => answering.ReplyChallenge(pending.SessionId, true, back));
            // The payload is built from the accepted session before the scores are written into
            // it. The challenger's score goes to the white player and the opponent's score to the
            // black player.
            session.PayLoad = new GameStateInfoFactory().CreateInstance(session);
            session.PayLoad.GameConfig.WhitePlayer.Score = challengerScore;
            session.PayLoad.GameConfig.BlackPlayer.Score = opponentScore;
            if (challengerScore == opponentScore)
                session.Status = SessionStatus.Draw;
            // The opponent's client uploads the result, and the update must report true.
            Assert.True(Answer<bool>(back => answering.UpdateSession(session, back)));
        }
    }
}
