// Stand-in for the game's web-service server: one loopback endpoint, the operation chosen by the "method" parameter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server : IDisposable
    {
        class Call
        {
            public UserRecord User;
            public JObject Json;
            public Dictionary<string, string> Form;
        }

        class Reply
        {
            public int Code;
            public string Status;
            public object Data;
        }

        readonly HttpListener _listener;
        readonly Dictionary<string, Tuple<bool, Func<Call, Reply>>> _methods = new Dictionary<string, Tuple<bool, Func<Call, Reply>>>(StringComparer.OrdinalIgnoreCase);

        public Store Store { get; } = new Store();
        public int Port { get; }
        /// <summary>Base URL to put into the client's WebserviceUrl; the client appends "?SessionId=..." (GET) or "/" (POST).</summary>
        public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }
        public int MinClientVersion = 1;
        public TimeSpan SessionTimeout = TimeSpan.FromHours(1);

        public Server(int port)
        {
            for (var attempt = 0; ; attempt++)
            {
                Port = port != 0 ? port : FreePort();
                _listener = new HttpListener();
                _listener.Prefixes.Add(Url);
                try
                {
                    _listener.Start();
                    break;
                }
                catch (HttpListenerException)
                {
                    if (port != 0 || attempt >= 5)
                        throw;
                }
            }
            AddMethods();
            Task.Run(Listen);
        }

        public static Server Start(int port = 0)
        {
            return new Server(port);
        }

        public void Stop()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        void AddMethods()
        {
            Add("login", false, Login);
            Add("register", false, Register);
            Add("SendNewPaswdLink", false, SendNewPasswordLink);
            Add("UpgradeAccount", true, UpgradeAccount);
            Add("GetUserData", true, GetUserData);
            Add("ChangePassword", true, ChangePassword);
            Add("ChangeZipcode", true, ChangeZipcode);
            Add("GetKeyValue", true, GetKeyValue);
            Add("SetKeyValue", true, SetKeyValue);
            Add("getallkeyvalues", true, GetAllKeyValues);
            Add("getallkeyvaluesofuser", true, GetAllKeyValuesOfUser);
            Add("GetFriends", true, GetFriends);
            Add("AddFriend", true, AddFriend);
            Add("RemoveFriend", true, RemoveFriend);
            Add("FindFriend", true, FindFriend);
            Add("SendMessage", true, SendMessage);
            Add("GetChat", true, GetChat);
            Add("GetNewMessagesCount", true, GetNewMessagesCount);
            Add("RegisterForNotification", true, RegisterForNotification);
            Add("UnregisterForNotification", true, UnregisterForNotification);
            Add("reportError", true, ReportError);
            Add("StartInstantMatch", true, StartInstantMatch);
            Add("challengeanyuser", true, ChallengeAnyUser);
            Add("challengeuser", true, ChallengeUser);
            Add("getallsessions", true, GetAllSessions);
            Add("getsessionupdate", true, GetSessionUpdate);
            Add("replychallengerequest", true, ReplyChallenge);
            Add("updatesession", true, UpdateSession);
            Add("updatesessions", true, UpdateSessions);
            Add("forfeitmatch", true, ForfeitMatch);
            Add("getUsersInRadius", true, GetUsersInRadius);
            Add("getworldrank", true, GetWorldRank);
            Add("getstaterank", true, GetStateRank);
            Add("getrankbyzipcode", true, GetDistrictRank);
            Add("getworldrankinglist", true, GetWorldRankingList);
            Add("getstaterankinglist", true, GetStateRankingList);
            Add("getcityrankinglist", true, GetCityRankingList);
            Add("updateScore", true, UpdateScore);
            Add("GetMiniGameHighscores", true, GetMiniGameHighscores);
            Add("getUserScores", true, GetUserScores);
            Add("getPvpStats", true, GetPvpStats);
            Add("GetRegionalStats", true, GetRegionalStats);
            Add("GetRegionalMapStats", true, GetRegionalMapStats);
            Add("GetCountryMapStats", true, GetCountryMapStats);
            Add("GetWorldMapStats", true, GetWorldMapStats);
        }

        void Add(string method, bool needsLogin, Func<Call, Reply> handler)
        {
            _methods[method] = Tuple.Create(needsLogin, handler);
        }

        async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            string body;
            try
            {
                var parameters = ReadParameters(context.Request);
                // Serialized under the lock too: some replies hand out the store's own collections.
                lock (Store)
                {
                    var reply = Dispatch(parameters);
                    body = JsonConvert.SerializeObject(new { code = reply.Code, status = reply.Status, servertime = Now(), data = reply.Data });
                }
            }
            catch (Exception e)
            {
                body = JsonConvert.SerializeObject(new { code = 1, status = "ServerError", servertime = Now(), data = e.Message });
            }
            try
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = 200;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// GET: the client escapes only jsonstring (Uri.EscapeDataString) and puts it last, so it is taken raw up to
        /// the end of the query and percent-decoded without turning '+' into a space. POST: a url-encoded form.
        /// </summary>
        static Dictionary<string, string> ReadParameters(HttpListenerRequest request)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var raw = request.RawUrl ?? "";
            var q = raw.IndexOf('?');
            if (q >= 0)
            {
                var query = raw.Substring(q + 1);
                var start = query.StartsWith("jsonstring=", StringComparison.OrdinalIgnoreCase) ? 0 : query.IndexOf("&jsonstring=", StringComparison.OrdinalIgnoreCase);
                if (start >= 0)
                {
                    var from = start == 0 ? 0 : start + 1;
                    result["jsonstring"] = Uri.UnescapeDataString(query.Substring(from + "jsonstring=".Length));
                    query = query.Substring(0, start);
                }
                foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    var eq = pair.IndexOf('=');
                    if (eq > 0)
                        result[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
            }
            if (!request.HasEntityBody)
                return result;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                if (eq > 0)
                    result[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return result;
        }

        Reply Dispatch(Dictionary<string, string> parameters)
        {
            string method;
            Tuple<bool, Func<Call, Reply>> entry;
            if (!parameters.TryGetValue("method", out method) || !_methods.TryGetValue(method, out entry))
                return Fail(1, "UnknownMethod");
            var call = new Call { Form = parameters };
            if (entry.Item1)
            {
                string sessionId;
                LoginSession session;
                parameters.TryGetValue("SessionId", out sessionId);
                if (sessionId == null || !Store.Sessions.TryGetValue(sessionId, out session) || DateTime.UtcNow - session.LastSeen > SessionTimeout)
                {
                    if (sessionId != null)
                        Store.Sessions.Remove(sessionId);
                    return Fail(3, "PlayerNotLoggedInOrTimeout");
                }
                session.LastSeen = DateTime.UtcNow;
                call.User = Store.User(session.UserId);
            }
            string json;
            parameters.TryGetValue("jsonstring", out json);
            try
            {
                call.Json = string.IsNullOrWhiteSpace(json) ? new JObject() : (JObject)ParseJson(json);
            }
            catch (Exception)
            {
                return Fail(1, "InvalidRequest");
            }
            return entry.Item2(call);
        }

        /// <summary>Date-like strings stay strings, so stored payloads are returned exactly as sent.</summary>
        static JToken ParseJson(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return JToken.ReadFrom(reader);
        }

        static int Now()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        static Reply Ok(object data)
        {
            return new Reply { Code = 0, Status = "OK", Data = data };
        }

        static Reply Fail(int code, string status)
        {
            return new Reply { Code = code, Status = status, Data = new JObject() };
        }

        static string Str(JObject json, string name)
        {
            var token = json.GetValue(name, StringComparison.OrdinalIgnoreCase);
            return token == null || token.Type == JTokenType.Null ? null : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        static int Int(JObject json, string name, int fallback = 0)
        {
            int value;
            return int.TryParse(Str(json, name), out value) ? value : fallback;
        }

        static bool Bool(JObject json, string name)
        {
            bool value;
            return bool.TryParse(Str(json, name), out value) && value;
        }

        /// <summary>The user as the client reads it, with the fields of extra (if any) added.</summary>
        static JObject RankedJson(UserRecord user, int rank, object extra = null)
        {
            var json = JObject.FromObject(new { Name = user.Name, UserId = user.Id, InventoryJson = (string)null, Rank = rank, HasPremiumAccount = user.Premium, Elo = user.Elo });
            if (extra != null)
                json.Merge(JObject.FromObject(extra));
            return json;
        }

        object UserJson(UserRecord user)
        {
            return RankedJson(user, Store.Rank(Store.Users, user));
        }
    }
}
