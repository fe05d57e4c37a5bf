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

        void Consume(string methodName, string data,string email,string password, Action<string> callback = null);

        int GetNormalizedTime();
        int GetUnixTime();
        void InitConnection();
    }
}
