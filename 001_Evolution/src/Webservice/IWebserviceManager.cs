/*
 * Contract for the shared web-service gateway. It exposes read-only session identity, GET-style
 * Consume and Post for calls, a credential Consume for logging in, and local time with a
 * server-aligned variant.
 */
using System;
using Evolution.Web;

namespace Evolution.Webservice
{
    public interface IWebserviceManager
    {
        int UserId { get; }
        string SessionId { get; }
        string Email { get; }
        string Username { get; }
        string Url { get; }
        string Version { get; }
        EvoHttpConnection Connection { get; }


        void Exit();

        void Post(string methodName, string data, Action<string> callback = null, bool haltOnError = true);

        void Consume(string methodName, string data, Action<string> callback = null,bool haltOnError = true);

        /// <summary>
        /// In WebserviceManager, this overload sends the credentials in a payload and routes the
        /// reply through OnPostLogin before the caller's callback runs.
        /// </summary>
        void Consume(string methodName, string data,string email,string password, Action<string> callback = null);

        void OnPostLogin(string json, Action<string> callback);

        int GetNormalizedTime();
        int GetUnixTime();
        void InitConnection();
    }
}
