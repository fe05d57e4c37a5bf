using Evolution.Web;

namespace Evolution.Webservice
{
    public interface IWebserviceManager
    {
        string Url { get; }
        string Version { get; }
        EvoHttpConnection Connection { get; }
        int UserId { get; }
        string Email { get; }
        string SessionId { get; }
        string Username { get; }
        void InitConnection();
        /// <summary>
        /// haltOnError defaults to true. The overload taking email and password has no haltOnError.
        /// </summary>
        void Consume(string methodName, string data, System.Action<string> callback = null, bool haltOnError = true);
        void Consume(string methodName, string data, string email, string password, System.Action<string> callback = null);
        void Post(string methodName, string data, System.Action<string> callback = null, bool haltOnError = true);
        void OnPostLogin(string json, System.Action<string> callback);
        /// <summary>
        /// Two separate time sources; only GetUnixTime names its epoch.
        /// </summary>
        int GetNormalizedTime();
        int GetUnixTime();
        void Exit();
    }
}
