/*
 * Login request. The constructor stores the AuthentificationMethod value as an int in AuthMethod.
 * Newtonsoft serializes it through the public getter despite the private setter, so the JSON
 * carries a number rather than an enum name.
 */
using System;
using Evolution.Webservice.Enums;

namespace Evolution.Webservice.RestModels
{
    [Serializable]
    public class LoginRequest {
        public string PlayerId;

        public string Password;

        public int AuthMethod { get; private set; }

        public string ClientVersion;

        public LoginRequest(string playerId, string password, string clientVersion, AuthentificationMethod authentificationMethod)
        {
            PlayerId = playerId;
            Password = password;
            ClientVersion = clientVersion;
            AuthMethod = (int)authentificationMethod;
        }

    }
}
