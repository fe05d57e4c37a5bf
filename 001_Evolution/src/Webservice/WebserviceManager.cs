/*
 * Holds the client's web-service session and turns method calls into HTTP requests on one
 * EvoHttpConnection component. Consume puts the session id, the stored email as PlayerId, the
 * method name and the escaped JSON into a GET query string. Post and the credential overload of
 * Consume send the same keys as a payload instead. The credential overload routes its reply
 * through OnPostLogin, which fills the session fields and the server time offset. Until such a
 * reply is handled, other calls carry the initial "-1" session.
 */
using System;
using Evolution.Webservice;
using System.Collections.Generic;
using UnityEngine;
using Evolution.Web;
using Evolution.Webservice.RestModels;
using Newtonsoft.Json;

namespace Evolution.Webservice
{
    public class WebserviceManager : IWebserviceManager
    {
        public int UserId{ get { return _userId; } }

        public string SessionId{ get { return _sessionId; } }

        public string Email{ get { return _email; } }

        public string Username{ get { return _username; } }

        public string Url { get { return _serviceUrl; } }

        public string Version { get; private set;}

        public Evolution.Web.EvoHttpConnection Connection { get { return _connection;}}

        /// <summary>
        /// These are the initial values before any login. Exit restores _sessionId and _email to
        /// them, while _userId and _username keep their last values.
        /// </summary>
        string _sessionId = "-1";
        string _email = "NotSet";
        int _userId = -1;
        Evolution.Web.EvoHttpConnection _connection;
        readonly string _serviceUrl;
        string _username;
        /// <summary>
        /// Server clock minus local clock in seconds, set by OnPostLogin and zero until then.
        /// </summary>
        int _timeDelta;
        Action _connectionLost;

        public WebserviceManager(string serviceUrl, string clientVersion)
        {
            Version = clientVersion;
            _serviceUrl = serviceUrl;
            // The connection is created here, so Connection is usable as soon as the constructor
            // returns.
            InitConnection();
        }

        /// <summary>
        /// Each call creates a new HttpConnection GameObject, points _connection at its component,
        /// and keeps the object across scene loads; any earlier object is left in place.
        /// </summary>
        public void InitConnection()
        {
            var connObject = new GameObject("HttpConnection");
            _connection = connObject.AddComponent<EvoHttpConnection>();
            _connection.TimeOutUpdateTime = 0.2f;
            _connection.Timeout = 4f;
            UnityEngine.Object.DontDestroyOnLoad(connObject);

        }

        public void Consume(string methodName, string data,Action<string> callback = null,bool haltOnError = true)
        {
            // Escaping is needed because data goes into the query string: {"Key":"a"} becomes
            // %7B%22Key%22%3A%22a%22%7D.
            data = Uri.EscapeDataString(data);
            var fullUrl = string.Format("{0}?SessionId={1}&PlayerId={2}&method={3}&jsonstring={4}", _serviceUrl,
                _sessionId, _email, methodName, data);
            UnityEngine.Debug.Log(fullUrl);
            // Each request gets five attempts; callback and haltOnError are passed to it
            // unchanged.
            _connection.Get(new EvoHttpRequest{Attempts = 5,CallBackAction = callback,HaltOnError = haltOnError,Url = fullUrl});
        }

        public void Post(string methodName, string data, Action<string> callback = null, bool haltOnError = true)
        {
            var fullUrl = _serviceUrl;
            var payload = new Dictionary<string, string>{
                {"SessionId", _sessionId},
                {"PlayerId", _email},
                {"method", methodName},
                {"jsonstring", data}
            };

            // Here data goes into the payload unescaped, unlike in Consume.
            _connection.Post(new EvoHttpPostRequest{Attempts = 5,CallBackAction = callback,HaltOnError = haltOnError,Url = fullUrl,Payload = payload});
        }

        public void Consume(string methodName, string data, string email, string password, Action<string> callback = null)
        {
            var fullUrl = _serviceUrl;
            var payload = new Dictionary<string, string>{
                {"SessionId", _sessionId},
                {"PlayerId", email},
                {"method", methodName},
                {"jsonstring", data},
                {"Password", password}
            };
            UnityEngine.Debug.Log(string.Format("{0} method={1}", _serviceUrl, methodName));

            var request = new EvoHttpPostRequest {Attempts = 5, HaltOnError = true, Url = fullUrl, Payload = payload};
            // Wrapping the callback makes OnPostLogin store the session before the caller sees the
            // reply; HaltOnError is always true for logins.
            request.CallBackAction += (json) => OnPostLogin(json, callback);
            _connection.Post(request);
        }

        public void OnPostLogin(string json,Action<string> callback)
        {
            var response = JsonConvert.DeserializeObject<WSResponse>(json);
            // On a non-OK code no state changes, but the callback below still receives the raw
            // json.
            if (response.code == StatusCode.OK)
            {
                var resData = JsonConvert.DeserializeObject<LoginResponse>(JsonConvert.SerializeObject(response.data));
                if (resData != null)
                {
                    UnityEngine.Debug.Log("Setting userId: "+resData.UserId);
                    _sessionId = resData.SessionId;
                    _email = resData.Email;
                    _userId = resData.UserId;
                    _username = resData.Name;
                    // For example, servertime 1000 while GetUnixTime returns 990 gives _timeDelta
                    // 10, so GetNormalizedTime later reports local seconds plus 10.
                    _timeDelta = response.servertime - GetUnixTime();
                }
                else
                {
                    UnityEngine.Debug.LogError("Failed to deserialize response data");
                }
            }
            if (callback != null)
                callback(json);
        }

        public int GetNormalizedTime()
        {
            return GetUnixTime() + _timeDelta;
        }

        public int GetUnixTime()
        {
            // Whole seconds since the Unix epoch, taken from the UTC clock; the int cast drops the
            // fraction.
            return (int) (DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds);
        }

        public void Exit()
        {
            _email = "NotSet";
            _sessionId = "-1";
        }
    }
}
