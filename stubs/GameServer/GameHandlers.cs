// Stand-in for the game's web-service server: challenges, live matches and game sessions between two players.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        const StringComparison IgnoreCase = StringComparison.OrdinalIgnoreCase;

        /// <summary>The session as the client's GameSessionResponse, seen from the viewer's side.</summary>
        JObject View(GameRecord g, UserRecord viewer)
        {
            var opponent = Store.User(g.Other(viewer.Id));
            var view = JObject.FromObject(new
            {
                LastResponseTime = g.LastResponseTime, MyId = viewer.Id, MyName = viewer.Name, OpponentId = opponent.Id, OpponentName = opponent.Name,
                NeedsSynchronization = false, IsMyTurn = g.Status == GameRecord.Running && g.TurnUserId == viewer.Id, SessionId = g.Id, Status = g.Status,
                InitiatedChallenge = g.ChallengerId == viewer.Id, UserHasGivenUp = g.GaveUpUserId == viewer.Id, OpponentHasGivenUp = g.GaveUpUserId == opponent.Id,
                NewMessageCount = Unread(viewer, opponent.Id), MyDeltaElo = g.ChallengerId == viewer.Id ? g.ChallengerDeltaElo : -g.ChallengerDeltaElo
            });
            if (g.Payload != null)
                view["Data"] = PayloadFor(g.Payload, viewer.Id);
            return view;
        }

        /// <summary>The stored payload; its player-relative MyPlayerInfo/OpponentPlayerInfo are swapped when the uploader was the other player.</summary>
        static JToken PayloadFor(JToken payload, int viewerId)
        {
            var copy = payload.DeepClone();
            var mine = copy is JObject ? ((JObject)copy).Property("MyPlayerInfo", IgnoreCase) : null;
            var theirs = copy is JObject ? ((JObject)copy).Property("OpponentPlayerInfo", IgnoreCase) : null;
            if (mine != null && theirs != null && mine.Value is JObject && theirs.Value is JObject
                && Int((JObject)mine.Value, "Id") != viewerId && Int((JObject)theirs.Value, "Id") == viewerId)
            {
                var first = mine.Value.DeepClone();
                mine.Value = theirs.Value.DeepClone();
                theirs.Value = first;
            }
            return copy;
        }

        GameRecord Find(Call c, JObject json, string name)
        {
            var id = Int(json, name);
            return Store.Games.FirstOrDefault(g => g.Id == id && g.Has(c.User.Id));
        }

        Reply Challenge(Call c, UserRecord opponent)
        {
            if (Int(c.Json, "ChallengerId", c.User.Id) != c.User.Id)
                return Fail(1, "Failed");
            if (opponent == null || opponent == c.User)
                return Fail(6001, "OpponentNotFound");
            if (Store.HasOpenGame(c.User.Id, opponent.Id))
                return Fail(6000, "SessionAlreadyRunning");
            return Ok(View(Store.NewGame(c.User.Id, opponent.Id, GameRecord.PendingAgreement, Now()), c.User));
        }

        Reply ChallengeUser(Call c)
        {
            return Challenge(c, Store.User(Int(c.Json, "OpponentId")));
        }

        Reply ChallengeAnyUser(Call c)
        {
            var candidates = Store.Users.Where(u => u != c.User && !Store.HasOpenGame(c.User.Id, u.Id)).ToList();
            return Challenge(c, candidates.Count == 0 ? null : candidates[Random.Shared.Next(candidates.Count)]);
        }

        /// <summary>
        /// Polled every few seconds: the first caller waits (-1); a second caller is paired with the longest waiting
        /// player, a running session is created (the waiting player starts) and each side gets the other's id.
        /// </summary>
        Reply StartInstantMatch(Call c)
        {
            var me = c.User.Id;
            var now = Now();
            int opponentId;
            if (Store.LivePairs.TryGetValue(me, out opponentId))
            {
                Store.LivePairs.Remove(me);
                return Ok(new { OpponentId = opponentId });
            }
            foreach (var stale in Store.LiveQueue.Where(e => e.Key != me && now - e.Value > 10).Select(e => e.Key).ToList())
                Store.LiveQueue.Remove(stale);
            var waiting = Store.LiveQueue.OrderBy(e => e.Value).Select(e => e.Key).FirstOrDefault(id => id != me && !Store.HasOpenGame(me, id));
            if (waiting == 0)
            {
                Store.LiveQueue[me] = now;
                return Ok(new { OpponentId = -1 });
            }
            Store.LiveQueue.Remove(waiting);
            Store.LiveQueue.Remove(me);
            Store.NewGame(waiting, me, GameRecord.Running, now);
            Store.LivePairs[waiting] = me;
            return Ok(new { OpponentId = waiting });
        }

        Reply GetAllSessions(Call c)
        {
            var emptied = c.User.Value("PLAYERPREFS", "EmptiedSessionList");
            var sessions = Store.Games.Where(g => g.Has(c.User.Id)
                && (g.Status == GameRecord.PendingAgreement || g.Status == GameRecord.Running || g.LastResponseTime > emptied));
            return Ok(new { Sessions = sessions.Select(g => View(g, c.User)).ToArray() });
        }

        Reply GetSessionUpdate(Call c)
        {
            var game = Find(c, c.Json, "SessionId");
            return game == null ? Fail(1, "SessionNotFound") : Ok(View(game, c.User));
        }

        Reply ReplyChallenge(Call c)
        {
            var game = Find(c, c.Json, "SessionId");
            if (game == null)
                return Fail(1, "SessionNotFound");
            if (game.Status == GameRecord.PendingAgreement)
            {
                if (game.OpponentId != c.User.Id)
                    return Fail(1, "NotChallenged");
                game.Status = Bool(c.Json, "Reply") ? GameRecord.Running : GameRecord.Rejected;
                game.TurnUserId = game.Status == GameRecord.Running ? game.ChallengerId : 0;
                game.LastResponseTime = Now();
            }
            return Ok(View(game, c.User));
        }

        Reply UpdateSession(Call c)
        {
            var session = c.Json.GetValue("GameSession", IgnoreCase) as JObject;
            return session == null ? Fail(1, "InvalidRequest") : Update(c, session);
        }

        Reply UpdateSessions(Call c)
        {
            var sessions = c.Json.GetValue("GameSessions", IgnoreCase) as JArray;
            if (sessions == null)
                return Fail(1, "InvalidRequest");
            var replies = sessions.OfType<JObject>().Select(s => Update(c, s)).ToList();
            return Ok(new { Sessions = replies.Where(r => r.Code == 0).Select(r => r.Data).ToArray() });
        }

        /// <summary>
        /// Stores the client's PayLoad. While running, the game ends when a score in the payload reaches MaxScore
        /// (or the client reports Won/Lost/Draw); otherwise the turn goes to the other player unless the client
        /// keeps it (IsMyTurn true).
        /// </summary>
        Reply Update(Call c, JObject session)
        {
            var game = Find(c, session, "Id");
            if (game == null)
                return Fail(1, "SessionNotFound");
            if (game.Status != GameRecord.Running && game.Status != GameRecord.PendingAgreement)
                return Fail(1, "SessionOver");
            var payload = session.GetValue("PayLoad", IgnoreCase);
            if (payload != null && payload.Type != JTokenType.Null)
                game.Payload = payload;
            game.LastResponseTime = Now();
            if (game.Status == GameRecord.Running)
            {
                int winner;
                bool perfect;
                if (Result(game, c.User.Id, Str(session, "Status"), out winner, out perfect))
                    Finish(game, winner, perfect);
                else
                    game.TurnUserId = Bool(session, "IsMyTurn") ? c.User.Id : game.Other(c.User.Id);
            }
            return Ok(View(game, c.User));
        }

        static bool Result(GameRecord game, int senderId, string status, out int winner, out bool perfect)
        {
            winner = 0;
            perfect = false;
            var config = game.Payload is JObject ? ((JObject)game.Payload).GetValue("GameConfig", IgnoreCase) as JObject : null;
            var black = config == null ? null : config.GetValue("BlackPlayer", IgnoreCase) as JObject;
            var white = config == null ? null : config.GetValue("WhitePlayer", IgnoreCase) as JObject;
            if (black != null && white != null)
            {
                int max = Int(config, "MaxScore"), blackScore = Int(black, "Score"), whiteScore = Int(white, "Score"), blackId = Int(black, "Id"), whiteId = Int(white, "Id");
                if (max > 0 && Math.Max(blackScore, whiteScore) >= max && blackId != whiteId && game.Has(blackId) && game.Has(whiteId))
                {
                    winner = blackScore == whiteScore ? 0 : blackScore > whiteScore ? blackId : whiteId;
                    perfect = winner != 0 && Math.Min(blackScore, whiteScore) == 0;
                    return true;
                }
            }
            if (status == "8" || status == "Won")
                winner = senderId;
            else if (status == "9" || status == "Lost")
                winner = game.Other(senderId);
            else if (status != "10" && status != "Draw")
                return false;
            return true;
        }

        /// <summary>Ends the game: Elo (K = 32) moves between the two players and their STATISTICS key-values count the result.</summary>
        void Finish(GameRecord game, int winnerId, bool perfect)
        {
            game.Status = GameRecord.Ended;
            game.WinnerId = winnerId;
            game.TurnUserId = 0;
            game.LastResponseTime = Now();
            var challenger = Store.User(game.ChallengerId);
            var opponent = Store.User(game.OpponentId);
            var score = winnerId == challenger.Id ? 1.0 : winnerId == 0 ? 0.5 : 0.0;
            var expected = 1 / (1 + Math.Pow(10, (opponent.Elo - challenger.Elo) / 400.0));
            game.ChallengerDeltaElo = (int)Math.Round(32 * (score - expected));
            challenger.Elo += game.ChallengerDeltaElo;
            opponent.Elo -= game.ChallengerDeltaElo;
            foreach (var user in new[] { challenger, opponent })
            {
                Count(user, "TotalMatches");
                Count(user, winnerId == 0 ? "Drawn" : winnerId == user.Id ? "Won" : "Lost");
                if (perfect && winnerId == user.Id)
                    Count(user, "PerfectMatches");
            }
        }

        static void Count(UserRecord user, string key)
        {
            user.Group("STATISTICS")[key] = (user.Value("STATISTICS", key) + 1).ToString();
        }

        Reply ForfeitMatch(Call c)
        {
            var game = Find(c, c.Json, "SessionId");
            if (game == null || game.Status != GameRecord.Running)
                return Fail(1, "SessionNotRunning");
            game.GaveUpUserId = c.User.Id;
            Finish(game, game.Other(c.User.Id), false);
            return Ok(View(game, c.User));
        }
    }
}
