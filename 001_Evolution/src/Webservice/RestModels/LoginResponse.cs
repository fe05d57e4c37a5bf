/*
 * Login reply decoded in WebserviceManager.OnPostLogin, which copies SessionId, Email, UserId and
 * Name into the manager; Password, Zipcode, Country, Rank and HasPremiumAccount are not read
 * there.
 */
using System;
using Newtonsoft.Json;

namespace Evolution.Webservice.RestModels
{
    [Serializable]
    public class LoginResponse {
        public string Email;

        public string SessionId;
        public string Name;
        public string Password;

        public int UserId;

        public string Zipcode;

        public string Country;

        public int Rank;

        public bool HasPremiumAccount;

        [JsonConstructor]
        public LoginResponse() { }
    }
}
