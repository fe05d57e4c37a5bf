/*
 * Registers and logs in the player against the webservice, with either email and password or a
 * Facebook id, and keeps the resulting User, Country and Zipcode. Each call serializes a request
 * and hands it to the manager's Consume or Post. The reply callback first reads a WSResponse
 * envelope, then re-reads its data as a LoginResponse or a User. A successful registration or
 * login stores the user and reports success to the caller, and only then raises LoggedIn. Logout
 * raises LoggedOut before telling the manager to exit.
 */
using System;
using Evolution.Social;
using Evolution.Web;
using Evolution.Webservice.Enums;
using Evolution.Webservice.Interfaces;
using Evolution.Webservice.RestModels;
using Newtonsoft.Json;
using UnityEngine;
using LoginResponse = Evolution.Webservice.Enums.LoginResponse;

namespace Evolution.Webservice.Consumers
{
    public class UserAuthorization : WebConsumerBase, IUserAuthorization
    {
        /// <summary>
        /// Explicit event accessors over private delegates; OnLoggedIn and Logout are the only
        /// places these are raised.
        /// </summary>
        private event Action _loggedOut;
        public event Action LoggedOut
        {
            add { _loggedOut += value; }
            remove { _loggedOut -= value; }
        }

        private string _userName;

        private int _userId;
        private event Action _loggedIn;
        public event Action LoggedIn
        {
            add { _loggedIn += value; }
            remove { _loggedIn -= value; }
        }
        
        /// <summary>
        /// Country has a private setter and is set only from server replies, while Zipcode can also
        /// be set from outside.
        /// </summary>
        public string Country { get; private set; }

        public string Zipcode { get; set; }
        
        public UserAuthorization(IWebserviceManager manager) : base(manager) {}

        /// <summary>
        /// Stays null until a registration, login or premium upgrade succeeds.
        /// </summary>
        public User User { get; set; }

        public void RegisterUser(string username, string password, string email, string country, string zipCode, Action<RegistrationResponse> callback)
        {
            var version = _manager.Version;
            // The request carries the device language from Application.systemLanguage, the
            // manager's client version and the Standard method.
            var request = new RegisterRequest(username, email, password, country, zipCode, Application.systemLanguage.ToString(), version, AuthentificationMethod.Standard);
            var jsonstring = JsonConvert.SerializeObject(request);
            _manager.Consume("register", jsonstring, email, password, json =>
                {
                    var serviceRespone = JsonConvert.DeserializeObject<WSResponse>(json);
                    // A reply that deserializes to null is reported as Failed and goes no further.
                    if (serviceRespone == null)
                    {
                        Debug.LogError("USERAUTHORIZATION: Unable to deserialize response while registering");
                        if(callback != null) callback(RegistrationResponse.Failed);
                        return;
                    }
                    switch (serviceRespone.code)
                    {
                        case StatusCode.OK:
                            {
                                // The first pass leaves data untyped, so it is serialized back to
                                // JSON and read again to get typed LoginResponse fields.
                                var response =
                                    JsonConvert.DeserializeObject<Evolution.Webservice.RestModels.LoginResponse>(
                                        JsonConvert.SerializeObject(serviceRespone.data));
                                // Registration keeps only Name, UserId and Rank; Elo and
                                // HasPremiumAccount stay at their defaults until GetUserData or a
                                // login.
                                User = new User { Name = response.Name, UserId = response.UserId, Rank = response.Rank};
                                Zipcode = response.Zipcode;
                                Country = response.Country;
                                // The caller learns of success before the LoggedIn subscribers
                                // run.
                                if(callback != null) callback(RegistrationResponse.Success);
                                OnLoggedIn();
                            }
                            break;
                        // Each known error code maps to its own RegistrationResponse. Any other
                        // code is logged and reported as Failed.
                        case StatusCode.NameAlreadyTaken:
                            if(callback != null) callback(RegistrationResponse.NameAlreadyInUse);
                            break;
                        case StatusCode.PlayerAlreadyRegistered:
                            if(callback != null) callback(RegistrationResponse.UserAlreadyRegistered);
                            break;
                        case StatusCode.InvalidZipcode:
                            if(callback != null) callback(RegistrationResponse.InvalidZipcode);
                            break;
                        case StatusCode.NewerVersionRequired:
                            if(callback != null) callback(RegistrationResponse.NewerVersionRequired);
                            break;
                        default:
                            Debug.LogError("USERAUTHORIZATION: Something else went wrong while registering");
                            if(callback != null) callback(RegistrationResponse.Failed);
                            break;
                    }
                });
        }

        private void OnLoggedIn()
        {
            var handler = _loggedIn;
            if (handler != null) handler();
        }

        /// <summary>
        /// Facebook registration: the id takes the place of the email, and an empty password is
        /// passed to Consume.
        /// </summary>
        public void RegisterUser(string username, string id, string country, string zipcode, System.Action<RegistrationResponse> callback)
        {
            var version = _manager.Version;
            // This RegisterRequest overload takes no email or password, only the id together with
            // country, zipcode, language and version.
            var request = new RegisterRequest(username, id, country, zipcode, Application.systemLanguage.ToString(), version, AuthentificationMethod.Facebook);
            
            var jsonstring = JsonConvert.SerializeObject(request);
            _manager.Consume("register", jsonstring, id, string.Empty, json =>
                {
                    var serviceRespone = JsonConvert.DeserializeObject<WSResponse>(json);
                    if(serviceRespone == null)
                    {
                        Debug.LogError("USERAUTHORIZATION: Unable to deserialize response while registering");
                        if(callback != null) callback(RegistrationResponse.Failed);
                        return;
                    }
                    switch (serviceRespone.code)
                    {
                        case StatusCode.OK:
                            {
                                var response =
                                    JsonConvert.DeserializeObject<Evolution.Webservice.RestModels.LoginResponse>(
                                        JsonConvert.SerializeObject(serviceRespone.data));
                                User = new User { Name = response.Name, UserId = response.UserId, Rank = response.Rank};
                                Zipcode = response.Zipcode;
                                Country = response.Country;
                                if(callback != null) callback(RegistrationResponse.Success);
                                OnLoggedIn();
                            }
                            break;
                        case StatusCode.NameAlreadyTaken:
                            if(callback != null) callback(RegistrationResponse.NameAlreadyInUse);
                            break;
                        case StatusCode.PlayerAlreadyRegistered:
                            if(callback != null) callback(RegistrationResponse.UserAlreadyRegistered);
                            break;
                        case StatusCode.InvalidZipcode:
                            if(callback != null) callback(RegistrationResponse.InvalidZipcode);
                            break;
                        case StatusCode.NewerVersionRequired:
                            if(callback != null) callback(RegistrationResponse.NewerVersionRequired);
                            break;
                        default:
                            Debug.LogError("USERAUTHORIZATION: Something else went wrong while registering");
                            if(callback != null) callback(RegistrationResponse.Failed);
                            break;
                    }
                    
                });
        }

        public void Login(string email, string password, Action<LoginResponse> callback)
        {
            Debug.Log("Trying to sign in...");
            
            var version = _manager.Version;
            var request = new LoginRequest(email, password, version, AuthentificationMethod.Standard);
            var jsonstring = JsonConvert.SerializeObject(request);   
            _manager.Consume("login", jsonstring, email, password,
                json =>
                {
                    var serviceRespone = JsonConvert.DeserializeObject<WSResponse>(json);
                    
                    if (serviceRespone == null)
                    {
                        Debug.LogError("USERAUTHORIZATION: Unable to deserialize response");
                        if(callback != null) callback(LoginResponse.Failed);
                        return;
                    }
                    
                    switch (serviceRespone.code)
                    {
                        case StatusCode.OK:
                            {
                                var response =
                                    JsonConvert.DeserializeObject<Evolution.Webservice.RestModels.LoginResponse>(
                                        JsonConvert.SerializeObject(serviceRespone.data));
                                // Unlike registration, login also keeps HasPremiumAccount from the
                                // reply.
                                User = new User { Name = response.Name, UserId = response.UserId, Rank = response.Rank, HasPremiumAccount = response.HasPremiumAccount };
                                Zipcode = response.Zipcode;
                                Country = response.Country;
                                if(callback != null) callback(LoginResponse.Success);
                                OnLoggedIn();
                            }
                            break;
                        case StatusCode.PlayerNotFound:
                            if(callback != null) callback(LoginResponse.PlayerNotFound);
                            break;
                        case StatusCode.NewerVersionRequired:
                            if(callback != null) callback(LoginResponse.NewerVersionRequired);
                            break;
                        // Unknown login codes are reported as Failed without a log entry, unlike
                        // the registration paths.
                        default:
                            if(callback != null) callback(LoginResponse.Failed);
                            break;
                    }
                });
        }
        
        /// <summary>
        /// Facebook login: the id is both the request's identifier and the credential passed to
        /// Consume, with an empty password in both places.
        /// </summary>
        public void Login(string id, Action<LoginResponse> callback)
        {
            var version = _manager.Version;
            var request = new LoginRequest(id, "", version, AuthentificationMethod.Facebook);
            var jsonstring = JsonConvert.SerializeObject(request);   
            _manager.Consume("login", jsonstring, id, "",
                json =>
                {
                    var serviceRespone = JsonConvert.DeserializeObject<WSResponse>(json);
                    if (serviceRespone == null)
                    {
                        Debug.LogError("USERAUTHORIZATION: Unable to deserialize response");
                        if(callback != null) callback(LoginResponse.Failed);
                        return;
                    }
                    switch (serviceRespone.code)
                    {
                        case StatusCode.OK:
                            {
                                var response =
                                    JsonConvert.DeserializeObject<Evolution.Webservice.RestModels.LoginResponse>(
                                        JsonConvert.SerializeObject(serviceRespone.data));
                                User = new User { Name = response.Name, UserId = response.UserId, Rank = response.Rank, HasPremiumAccount = response.HasPremiumAccount };
                                Zipcode = response.Zipcode;
                                Country = response.Country;
                                if(callback != null) callback(LoginResponse.Success);
                                OnLoggedIn();
                            }
                            break;
                        case StatusCode.PlayerNotFound:
                            if(callback != null) callback(LoginResponse.PlayerNotFound);
                            break;
                        case StatusCode.NewerVersionRequired:
                            if(callback != null) callback(LoginResponse.NewerVersionRequired);
                            break;
                        default:
                            if(callback != null) callback(LoginResponse.Failed);
                            break;
                    }
                });   
        }

        /// <summary>
        /// Subscribers are told before the manager's Exit is called. User, Country and Zipcode are
        /// left as they are.
        /// </summary>
        public void Logout()
        {
            var handler = _loggedOut;
            if (handler != null) handler();
            _manager.Exit();
        }
        
        public void UpgradeToPremium(Action<bool> callback)
        {
            // The request identifies the player only by the manager's UserId, not by the stored
            // User.
            var data = JsonConvert.SerializeObject(new UpgradeAccountRequest{UserId=_manager.UserId});

            _manager.Post("UpgradeAccount", data, json =>
            {
                var response = JsonConvert.DeserializeObject<WSResponse>(json);

                // Success is judged by the envelope's status string "OK", not by its numeric code.
                if (response.status == "OK")
                {
                    var user = JsonConvert.DeserializeObject<User>(JsonConvert.SerializeObject(response.data));

                    // The whole stored User is replaced by the server's copy, including fields
                    // this class never sets elsewhere, such as Elo.
                    User = user;

                    if (callback != null)
                        callback(true);

                    return;
                }

                // Any other status reports false and leaves User unchanged.
                if (callback != null)
                    callback(false);
            }, true);
        }

        public void GetUserData(Action<User> callback = null)
        {
            var data = JsonConvert.SerializeObject(new GetUserDataRequest(_manager.UserId));

            _manager.Post("GetUserData", data, json =>
            {
                var response = JsonConvert.DeserializeObject<WSResponse>(json);

                if (response.status == "OK")
                {
                    var user = JsonConvert.DeserializeObject<User>(JsonConvert.SerializeObject(response.data));

                    // Only Elo, Rank and HasPremiumAccount are copied into the existing User, so a
                    // User from an earlier login or registration is expected.
                    User.Elo = user.Elo;

                    User.Rank = user.Rank;

                    User.HasPremiumAccount = user.HasPremiumAccount;


                    if (callback != null)
                    {
                        callback(User);
                    }

                    return;
                }

                // On a non-OK status the callback still gets the current, unchanged User, so
                // callers can't tell failure from success by the argument.
                if (callback != null)
                    callback(User);
            }, true);
        }
    }
}
