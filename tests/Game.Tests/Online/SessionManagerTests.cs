/*
 * Tests the session manager on merging server session lists into its cache, raising incoming
 * challenges, reporting ended sessions and running syncs one at a time. Response builds server
 * answers by hand, and Receive feeds them straight into the merge without a network call. The
 * other tests put games in the server store and sync through the client. Payload builds the stored
 * state of a finished game with chosen scores for the ended-session test.
 */
using System.Collections.Generic;
using System.Linq;
using Evolution.Multiplayer;
using Evolution.UI.ViewControllers;
using Evolution.Webservice.Enums;
using Evolution.Webservice.Interfaces;
using GameServer;
using KamisadoCore.Controller;
using KamisadoCore.Model;
using KamisadoCore.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Online
{
    /// <summary>GameSessionManager's rules, on the manager Preloader registers, against the game server stand-in.</summary>
    public class SessionManagerTests : OnlineTest
    {
        /// <summary>
        /// Opponent id and name are fixed. LastResponseTime is 1000 plus the id, so each session's
        /// time differs.
        /// </summary>
        private static GameSessionResponse<GameStateInfo> Response(int id, GameSessionStatus status, bool myTurn = false, bool initiated = false, int messages = 0)
        {
            return new GameSessionResponse<GameStateInfo>
            {
                SessionId = id, Status = status, IsMyTurn = myTurn, InitiatedChallenge = initiated, NewMessageCount = messages,
                OpponentId = 7, OpponentName = "bob", LastResponseTime = 1000 + id
            };
        }

        private static void Receive(params GameSessionResponse<GameStateInfo>[] responses)
        {
            Sessions.OnGameSessionsReceived(responses.ToList());
        }

        [Fact]
        public void TheServerListIsMergedIntoTheCachedSessions()
        {
            Join("alice");
            int changed = 0, refreshed = 0;
            Sessions.SessionsChanged += _ => changed++;
            Sessions.SessionsRefreshed += _ => refreshed++;

            // Running on the user's turn maps to UsersTurn. A pending challenge the user started
            // maps to WaitingForAgreement. Rejected stays Rejected.
            Receive(Response(1, GameSessionStatus.Running, myTurn: true), Response(2, GameSessionStatus.PendingAgreement, initiated: true),
                Response(3, GameSessionStatus.Rejected));
            Assert.Equal(new[] { SessionStatus.UsersTurn, SessionStatus.WaitingForAgreement, SessionStatus.Rejected }, Sessions.GameSessions.Values.Select(s => s.Status));
            Assert.Equal(1, changed);

            // A known id is updated in place (an unread count change is announced first), an id the server left out is dropped.
            var first = Sessions.GetGameSession(1);
            var announced = "";
            // The handler also records the count read at the moment of the event. The trailing 0
            // shows the event fires before the new value is stored.
            first.OnPropertyChanged += (name, old, value) => announced = name + " " + old + " " + value + " " + first.NewMessageCount;
            Receive(Response(1, GameSessionStatus.Running, messages: 2), Response(3, GameSessionStatus.Rejected));
            Assert.Same(first, Sessions.GetGameSession(1));
            // myTurn defaults to false, so the same running session now waits for the opponent.
            Assert.Equal(SessionStatus.WaitingForOpponentsTurn, first.Status);
            Assert.Equal("NewMessageCount 0 2 0", announced);
            Assert.Equal(new[] { 1, 3 }, Sessions.GameSessions.Keys);
            Assert.Equal(2, changed);

            // An empty list empties the cache; a second empty list changes nothing but still counts as a refresh.
            Receive();
            Receive();
            Assert.Empty(Sessions.GameSessions);
            Assert.Equal(3, changed);
            // Four merges in all, two with sessions and two empty, each counting as a refresh.
            Assert.Equal(4, refreshed);
            Assert.Throws<KeyNotFoundException>(() => Sessions.GetGameSession(1));

            // A session that needs a sync which drops it (the server no longer has it): the update is still answered.
            var gone = Response(4, GameSessionStatus.Running);
            // The session is flagged for synchronization, so GetSessionUpdate has to go to the
            // server for it.
            gone.NeedsSynchronization = true;
            Receive(gone);
            GameSession<GameStateInfo> update = null;
            Sessions.GetSessionUpdate(4, "de", s => update = s);
            RunUntilAnswered(() => update != null);
            Assert.Empty(Sessions.GameSessions);
        }

        [Fact]
        public void IncomingChallengesAreRaisedOnEveryMergeUntilAnswered()
        {
            var alice = Join("alice");
            var bob = Join("bob");
            Use(alice);
            var raised = new List<int>();
            // Only the pending session the user did not start counts. Session 2 was started by the
            // user and session 3 is running.
            Sessions.ChallengeReceived += s => raised.Add(s.Id);
            Receive(Response(1, GameSessionStatus.PendingAgreement), Response(2, GameSessionStatus.PendingAgreement, initiated: true),
                Response(3, GameSessionStatus.Running));
            Receive(Response(1, GameSessionStatus.PendingAgreement));
            // Session 1 is raised again on the second merge because it is still unanswered.
            Assert.Equal(new[] { 1, 1 }, raised);

            // Answering an unknown id sends nothing; the real challenge is answered once and not raised again.
            Sessions.RespondToRequest(99, true, () => raised.Add(99));
            Use(bob);
            Service<ICommand>("ChallengeUserCommand").Invoke(alice.Id);
            RunUntilAnswered(() => Sessions.GameSessions.Count == 1);
            Use(alice);
            raised.Clear();
            Refresh();
            // Exactly one challenge is raised by the refresh. OnOk on its popup accepts it.
            var id = raised.Single();
            Popup.OnOk();
            RunUntilAnswered(() => Sessions.GetGameSession(id).Status == SessionStatus.WaitingForOpponentsTurn);
            Refresh();
            // After acceptance the next refresh raises nothing new.
            Assert.Equal(new[] { id }, raised);
            Assert.Null(CurrentPopup);
        }

        private static JToken Payload(int me, int opponent, int myScore, int theirScore)
        {
            // The session's user started the challenge. The scores below treat white as that user
            // and black as the opponent.
            var session = new GameSession<GameStateInfo> { Id = 1, MyId = me, MyOpponentId = opponent, UserInitiatedChallenge = true };
            var info = new GameStateInfoFactory().CreateInstance(session);
            info.GameConfig.WhitePlayer.Score = myScore;
            info.GameConfig.BlackPlayer.Score = theirScore;
            info.State = GameState.Over;
            return JToken.FromObject(info);
        }

        [Fact]
        public void SessionsThatEndedSinceTheLastSyncAreReportedOnce()
        {
            var alice = Join("alice");
            var bob = AddUser("bob", "bob@example.com", "secret");
            var now = (int) System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // Games 0 to 3 end one second after now. Game 3 has no state and is marked as given up
            // by the opponent. Game 4 ended 100 s before now.
            var ended = new[] { Payload(alice.Id, bob.Id, 3, 1), Payload(alice.Id, bob.Id, 0, 3), Payload(alice.Id, bob.Id, 3, 3), null, Payload(alice.Id, bob.Id, 3, 0) }
                .Select((payload, i) =>
                {
                    lock (Server.Store)
                    {
                        var game = Server.Store.NewGame(alice.Id, bob.Id, GameRecord.Ended, i == 4 ? now - 100 : now + 1);
                        game.Payload = payload;
                        game.GaveUpUserId = payload == null ? bob.Id : 0;
                        return game.Id;
                    }
                }).ToArray();
            // Two second changes make sure the sync below happens after the end time of now+1.
            NextSecond();
            NextSecond();
            var reported = new List<int>();
            Sessions.SessionsOver += ids => reported.AddRange(ids);

            Refresh();
            Assert.Equal(new[] { SessionStatus.Won, SessionStatus.Lost, SessionStatus.Draw, SessionStatus.OpponentGaveUp, SessionStatus.Won },
                ended.Select(id => Sessions.GetGameSession(id).Status));
            // Only the first three are reported. Neither the given-up game nor the one that ended
            // before the join-time sync is included.
            Assert.Equal(ended.Take(3), reported);
            Assert.Equal("Game over", Popup.Title);
            Assert.EndsWith("You won! Your rating changes by 0.", Popup.Description);
            Refresh();
            // A second refresh reports nothing again.
            Assert.Equal(3, reported.Count);
            Assert.True(Sessions.GameSessions.Values.All(s => s.IsOver));
        }

        [Fact]
        public void OneSyncRunsAtATimeAndAFailedAnswerAllowsTheNext()
        {
            var alice = Join("alice");
            var results = new List<bool>();
            Sessions.Synchronize(results.Add);
            Sessions.Synchronize(results.Add);
            // The second call is answered false at once while the first is still running. The
            // first then succeeds.
            Assert.Equal(new[] { false }, results);
            RunUntilAnswered(() => results.Count == 2);
            Assert.True(results[1]);

            // Logged out on the server: the answer fails, and the next sync after logging in again succeeds.
            Settle();
            lock (Server.Store)
                Server.Store.Sessions.Clear();
            Sessions.Synchronize(results.Add);
            RunUntilAnswered(() => results.Count == 3);
            Assert.False(results[2]);
            Assert.Equal(LoginResponse.Success, LogIn("alice@example.com", "secret"));
            Sessions.Synchronize(results.Add);
            RunUntilAnswered(() => results.Count == 4);
            Assert.True(results[3]);

            // A challenge whose data does not parse: the sync fails and the answer to the challenge still comes back.
            int id;
            lock (Server.Store)
            {
                var game = Server.Store.NewGame(AddUser("bob", "bob@example.com", "secret").Id, alice.Id, GameRecord.PendingAgreement, 0);
                // A payload that is not game data makes the whole sync fail.
                game.Payload = "not a game";
                id = game.Id;
            }
            Sessions.Synchronize(results.Add);
            RunUntilAnswered(() => results.Count == 5);
            Assert.False(results[4]);
            // The session is merged directly, so the manager knows it despite the failed sync.
            Receive(Response(id, GameSessionStatus.PendingAgreement));
            var answered = false;
            Sessions.RespondToRequest(id, true, () => answered = true);
            RunUntilAnswered(() => answered);
        }
    }
}
