/*
 * Account login and registration. It holds the current User, a read-only country and a settable
 * zipcode, and exposes LoggedIn and LoggedOut events. Registration and login each have a second
 * overload keyed by an id string instead of email and password.
 */
using System;
using System.Linq.Expressions;
using Evolution.Social;
using Evolution.Webservice.Enums;

namespace Evolution.Webservice.Interfaces
{
    public interface IUserAuthorization
    {
        string Country { get; }
        string Zipcode { set; get; }
        event Action LoggedOut;
        event Action LoggedIn;
        User User { get; set; }

        void RegisterUser(
            string username,
            string password,
            string email,
            string country,
            string zipCode,
            Action<RegistrationResponse> callback
        );

        /// <summary>
        /// This overload takes an id in place of password and email.
        /// </summary>
        void RegisterUser(string username, string id, string country, string zipcode, Action<RegistrationResponse> callback);

        void Login(string email, string password, Action<LoginResponse> callback);
        void Login(string id, Action<LoginResponse> callback);
        void Logout();
        void UpgradeToPremium(Action<bool> callback);
        void GetUserData(Action<User> callback = null);
    }
}
