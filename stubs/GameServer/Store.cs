// Stand-in for the game's web-service server: the in-memory state it keeps.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class UserRecord
    {
        public int Id;
        public string Name;
        public string Email;
        public string Password;
        public string FacebookId;
        public string Zipcode;
        public string Country;
        public string City;
        public string State;
        public double Latitude;
        public double Longitude;
        public int Elo = 1000;
        public bool Premium;
        public int LastLogin;
        public int ZipcodeChanged;
        public HashSet<int> Friends = new HashSet<int>();
        public Dictionary<string, int> Scores = new Dictionary<string, int>();
        public Dictionary<string, Dictionary<string, string>> Values = new Dictionary<string, Dictionary<string, string>>();

        public Dictionary<string, string> Group(string name)
        {
            Dictionary<string, string> group;
            if (!Values.TryGetValue(name ?? "", out group))
                Values[name ?? ""] = group = new Dictionary<string, string>();
            return group;
        }

        public int Value(string group, string key)
        {
            string text;
            int value;
            return Group(group).TryGetValue(key, out text) && int.TryParse(text, out value) ? value : 0;
        }
    }

    public class LoginSession
    {
        public string Id;
        public int UserId;
        public DateTime LastSeen;
    }

    public class GameRecord
    {
        public const int PendingAgreement = 0, Running = 1, Rejected = 2, Ended = 3;
        public int Id;
        public int ChallengerId;
        public int OpponentId;
        public int Status;
        public int TurnUserId;
        public JToken Payload;
        public int GaveUpUserId;
        public int WinnerId;
        public int ChallengerDeltaElo;
        public int LastResponseTime;

        public int Other(int userId) { return userId == ChallengerId ? OpponentId : ChallengerId; }
        public bool Has(int userId) { return userId == ChallengerId || userId == OpponentId; }
    }

    public class ChatRecord
    {
        public int From;
        public int To;
        public string Text;
        public int Timestamp;
    }

    public class Place
    {
        public string Zipcode, City, State, Country;
        public double Latitude, Longitude;
    }

    public class Store
    {
        public readonly List<UserRecord> Users = new List<UserRecord>();
        public readonly Dictionary<string, LoginSession> Sessions = new Dictionary<string, LoginSession>();
        public readonly List<GameRecord> Games = new List<GameRecord>();
        public readonly List<ChatRecord> Messages = new List<ChatRecord>();
        public readonly Dictionary<string, Place> Places = new Dictionary<string, Place>(StringComparer.OrdinalIgnoreCase);
        public readonly List<Tuple<int, string, string>> Devices = new List<Tuple<int, string, string>>();
        public readonly Dictionary<int, int> LiveQueue = new Dictionary<int, int>();
        public readonly Dictionary<int, int> LivePairs = new Dictionary<int, int>();
        int _lastChatStamp;

        public void AddPlace(string zipcode, string city, string state, string country, double latitude, double longitude)
        {
            lock (this)
                Places[zipcode] = new Place { Zipcode = zipcode, City = city, State = state, Country = country, Latitude = latitude, Longitude = longitude };
        }

        public UserRecord User(int id) { return Users.FirstOrDefault(u => u.Id == id); }

        public UserRecord ByName(string name) { return Users.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase)); }

        public bool HasOpenGame(int a, int b)
        {
            return Games.Any(g => g.Has(a) && g.Has(b) && (g.Status == GameRecord.PendingAgreement || g.Status == GameRecord.Running));
        }

        public GameRecord NewGame(int challengerId, int opponentId, int status, int now)
        {
            var game = new GameRecord { Id = Games.Count + 1, ChallengerId = challengerId, OpponentId = opponentId, Status = status, LastResponseTime = now };
            if (status == GameRecord.Running)
                game.TurnUserId = challengerId;
            Games.Add(game);
            return game;
        }

        /// <summary>Chat timestamps are Unix seconds, made unique and increasing so the client's "newer than" cursor loses nothing.</summary>
        public int ChatStamp(int now)
        {
            _lastChatStamp = Math.Max(now, _lastChatStamp + 1);
            return _lastChatStamp;
        }

        /// <summary>Won, lost, drawn and total matches of a user from the ended games.</summary>
        public int[] Record(int userId, int againstId = 0)
        {
            var r = new int[4];
            foreach (var g in Games.Where(g => g.Status == GameRecord.Ended && g.Has(userId) && (againstId == 0 || g.Has(againstId))))
            {
                r[g.WinnerId == userId ? 0 : g.WinnerId == 0 ? 2 : 1]++;
                r[3]++;
            }
            return r;
        }

        /// <summary>Place among the pool by Elo: 1 + the number of users with a higher Elo.</summary>
        public static int Rank(IEnumerable<UserRecord> pool, UserRecord user)
        {
            return 1 + pool.Count(u => u.Elo > user.Elo);
        }

        public static List<UserRecord> Ordered(IEnumerable<UserRecord> pool)
        {
            return pool.OrderByDescending(u => u.Elo).ThenBy(u => u.Id).ToList();
        }
    }
}
