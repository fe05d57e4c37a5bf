using System;
using Evolution.Social;
using Evolution.Webservice;
using Evolution.Webservice.Enums;
using Evolution.Webservice.Interfaces;
using UnityEngine;
using Xunit;

namespace Game.Tests.Web
{
    public class AccountTests : WebTest
    {
        [Fact]
        public void Register_NewPlayerIsLoggedIn_SameNameAgainIsTaken()
        {
            var auth = WebserviceLocator.Instance.GetService<IUserAuthorization>();
            var loggedIn = 0;
            auth.LoggedIn += () => loggedIn++;

            Registered(Player, "alice");
            Assert.Equal(1, loggedIn);
            Assert.Equal("alice", auth.User.Name);
            Assert.Equal("10115", auth.Zipcode);
            Assert.Equal("alice@example.com", Player.Manager.Email);

            var again = Wait<RegistrationResponse>(back => NewClient().Auth.RegisterUser("Alice", "pw", "other@example.com", "English", "10115", back));
            Assert.Equal(RegistrationResponse.NameAlreadyInUse, again);
        }

        [Fact]
        public void Login_WithEmailAndPassword_HoldsSessionAndFiresLoggedIn()
        {
            Registered(NewClient(), "bob");
            var loggedIn = false;
            Player.Auth.LoggedIn += () => loggedIn = true;

            Assert.Equal(LoginResponse.Success, Wait<LoginResponse>(back => Player.Auth.Login("bob@example.com", "secret", back)));
            Assert.True(loggedIn);
            Assert.NotEqual("-1", Player.Manager.SessionId);
            Assert.Equal(Server.Store.ByName("bob").Id, Player.Manager.UserId);
            Assert.Equal("bob", Player.Auth.User.Name);
        }

        [Fact]
        public void Logout_FiresLoggedOutAndForgetsTheSession()
        {
            Registered(Player, "carol");
            var sessionAtLogout = "";
            Player.Auth.LoggedOut += () => sessionAtLogout = Player.Manager.SessionId;

            Player.Auth.Logout();

            Assert.NotEqual("-1", sessionAtLogout);
            Assert.Equal("-1", Player.Manager.SessionId);
            Assert.Equal("NotSet", Player.Manager.Email);
            Assert.Null(Wait<User[]>(back => Player.Social.GetFriends(back)));
        }

        [Fact]
        public void SendNewPassword_KnownEmailSucceeds_UnknownEmailFails()
        {
            Registered(NewClient(), "dave");
            Assert.True(Wait<bool>(back => Player.Users.SendNewPassword("dave@example.com", back)));
            Assert.False(Wait<bool>(back => Player.Users.SendNewPassword("nobody@example.com", back)));
        }

        [Fact]
        public void ExpiredSession_TakesTheConnectionLostPath()
        {
            Registered(Player, "erin");
            var lost = 0;
            Player.Manager.Connection.ConnectionLost += () => lost++;
            Server.Store.Sessions.Clear();

            Assert.Null(Wait<User[]>(back => Player.Social.GetFriends(back)));
            Assert.Equal(1, lost);
            Assert.Equal(0, Player.Manager.Connection.PendingRequestCount);
        }

        [Fact]
        public void GetUserDataAnswersTheStoredUser_UpgradeUnpaidIsRefused()
        {
            Registered(Player, "frank");
            Server.Store.ByName("frank").Elo = 1234;

            var user = Wait<User>(back => Player.Auth.GetUserData(back));
            Assert.Equal(1234, user.Elo);
            Assert.False(user.HasPremiumAccount);

            Assert.False(Wait<bool>(back => Player.Auth.UpgradeToPremium(back)));
            Assert.False(Player.Auth.User.HasPremiumAccount);
            Assert.False(Server.Store.ByName("frank").Premium);
        }

        [Fact]
        public void AccountErrors_TakeTheClientsPaths()
        {
            Registered(NewClient(), "gina");
            Assert.Equal(LoginResponse.PlayerNotFound, Wait<LoginResponse>(back => Player.Auth.Login("gina@example.com", "wrong", back)));
            Assert.Equal(LoginResponse.PlayerNotFound, Wait<LoginResponse>(back => Player.Auth.Login("nobody@example.com", "secret", back)));
            Assert.Equal("-1", Player.Manager.SessionId);

            Assert.Equal(RegistrationResponse.UserAlreadyRegistered,
                Wait<RegistrationResponse>(back => Player.Auth.RegisterUser("gina2", "pw", "gina@example.com", "English", "10115", back)));
            Server.Store.AddPlace("10115", "Berlin", "Berlin", "DE", 52.53, 13.38);
            Assert.Equal(RegistrationResponse.InvalidZipcode,
                Wait<RegistrationResponse>(back => Player.Auth.RegisterUser("hank", "pw", "hank@example.com", "English", "99999", back)));
            Server.MinClientVersion = 2;
            Assert.Equal(LoginResponse.NewerVersionRequired, Wait<LoginResponse>(back => Player.Auth.Login("gina@example.com", "secret", back)));

            Server.MinClientVersion = 1;
            Registered(Player, "hank", "10115");
            var before = Player.Auth.User;
            Server.Store.Sessions.Clear();
            Assert.Same(before, Wait<User>(back => Player.Auth.GetUserData(back)));
            Assert.False(Wait<bool>(back => Player.Auth.UpgradeToPremium(back)));
        }
    }
}
