/*
 * An end-to-end UI test of Facebook login. The first login finds no account and opens the Facebook
 * registration screen. Registering there creates a user with a Facebook id and saves Facebook as
 * the authorization method. After logout, a second login goes straight to multiplayer as that same
 * user.
 */
using System.Linq;
using Evolution.UI.ViewControllers;
using Evolution.Webservice.Enums;
using Evolution.Webservice.Interfaces;
using UnityEngine;
using Xunit;

namespace Game.Tests.UI
{
    public class FacebookTests : GameTest
    {
        [Fact]
        public void FirstFacebookLoginRegistersThePlayerAndTheNextFindsIt()
        {
            StartGame(0f, true, UIScreen.Login, UIScreen.FacebookRegistration, UIScreen.Multiplayer);
            Screens.ChangeScreen(UIScreen.Login);
            Changed(UIScreen.Login, UIScreen.MainMenu);
            // The login view gets empty input fields, and one frame runs before it is used.
            var login = SceneObject<LoginViewController>(c =>
            {
                c.EmailInput = Input("");
                c.PasswordInput = Input("");
            });
            EngineHost.RunFrame();

            login.LoginWithFacebookClicked();
            Changed(UIScreen.FacebookRegistration, UIScreen.Login);
            // There is no account yet, so no user is stored before the registration is submitted.
            Assert.Empty(Server.Store.Users);

            var registration = SceneObject<RegistrationViewController>(c =>
            {
                c.RegistrationMethod = AuthentificationMethod.Facebook;
                c.Country = "Germany";
            });
            EngineHost.RunFrame();
            registration.OnUsernameChanged("Test User");
            registration.OnZipcodeChanged("10115");
            registration.OnSubmit();
            Changed(UIScreen.Multiplayer, UIScreen.FacebookRegistration);
            var player = Server.Store.Users.Single();
            Assert.Equal("Test User", player.Name);
            Assert.NotNull(player.FacebookId);
            Assert.Equal((int) AuthentificationMethod.Facebook, PlayerPrefs.GetInt("AuthorizationMethod"));

            Service<ICommand>("LogoutCommand").Invoke();
            Changed(UIScreen.MainMenu, UIScreen.Multiplayer);
            Screens.ChangeScreen(UIScreen.Login);
            Changed(UIScreen.Login, UIScreen.MainMenu);
            // The same login view is reused, and this time it skips the registration screen.
            login.LoginWithFacebookClicked();
            Changed(UIScreen.Multiplayer, UIScreen.Login);
            Assert.Equal(player.Id, WebService<IUserAuthorization>().User.UserId);
            // With Facebook login, the stored "Email" key holds the Facebook id, and no second
            // user was created.
            Assert.Equal(player.FacebookId, PlayerPrefs.GetString("Email"));
            Assert.Single(Server.Store.Users);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
