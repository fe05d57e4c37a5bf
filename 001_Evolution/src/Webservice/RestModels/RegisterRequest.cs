/*
 * Registration request with two constructors. A call with six strings selects the first, which
 * sets Id, leaves Email and Password null and defaults AuthMethod to Facebook. A call with seven
 * strings selects the second, which sets Email and Password, leaves Id null and defaults
 * AuthMethod to Standard. Either way the enum is stored as its int value, and each property is
 * serialized through its public getter despite its private setter.
 */
using Evolution.Webservice.Enums;

namespace Evolution.Webservice.RestModels
{
    /// <summary>
    /// Registered Player
    /// </summary>
    class RegisterRequest {

        public string PlayerName { get; private set; }

        public string Password { get; private set; }

        public string Email { get; private set; }

        public string Id { get; private set; }

        public string Country { get; private set; }

        public string Zipcode { get; private set; }

        public string DeviceLanguage{ get; private set; }

        public int AuthMethod { get; private set; }

        public string ClientVersion { get; private set; }

        public RegisterRequest(string playerName, string id, string country, string zipcode,string deviceLanguage,string clientVersion,AuthentificationMethod authentificationMethod = AuthentificationMethod.Facebook)
        {
            PlayerName = playerName;
            Id = id;
            Country = country;
            Zipcode = zipcode;
            DeviceLanguage = deviceLanguage;
            AuthMethod = (int)authentificationMethod;
            ClientVersion = clientVersion;
        }

        public RegisterRequest(string playerName, string email, string password, string country, string zipcode, string deviceLanguage,string clientVersion,AuthentificationMethod authentificationMethod = AuthentificationMethod.Standard)
        {
            PlayerName = playerName;
            Email = email;
            Password = password;
            Country = country;
            Zipcode = zipcode;
            DeviceLanguage = deviceLanguage;
            AuthMethod = (int)authentificationMethod;
            ClientVersion = clientVersion;
        }
    }
}
