/*
 * Runs the login screen end to end against the loopback game server. Each test starts the game,
 * switches from the main menu to Login, and builds a LoginViewController with two empty input
 * fields. It then types credentials and submits through the controller. A good login must move on
 * to Multiplayer and keep the credentials in PlayerPrefs. Empty fields are refused at once with a
 * popup, while a wrong password is refused only after the server answers.
 */
using Evolution.UI.ViewControllers;
using Evolution.Webservice.Interfaces;
using UnityEngine;
using Xunit;

namespace Game.Tests.UI
{
    public class LoginTests : GameTest
    {
        /// <summary>
        /// Login and Multiplayer containers are added beside the splash and main menu ones. The
        /// controller is created only after the Login screen has replaced the main menu, and its
        /// setup fills both fields before Awake runs.
        /// </summary>
        private LoginViewController OpenLoginScreen()
        {
            StartGame(0f, true, UIScreen.Login, UIScreen.Multiplayer);
            Screens.ChangeScreen(UIScreen.Login);
            Changed(UIScreen.Login, UIScreen.MainMenu);
            return SceneObject<LoginViewController>(c =>
            {
                c.EmailInput = Input("");
                c.PasswordInput = Input("");
            });
        }

        private static void Submit(LoginViewController login, string email, string password)
        {
            login.EmailInput.text = email;
            login.PasswordInput.text = password;
            EngineHost.RunFrame();
            login.OnSubmit();
        }

        [Fact]
        public void EmailAndPasswordLogInAndOpenMultiplayer()
        {
            AddUser("alice", "alice@example.com", "secret");
            var login = OpenLoginScreen();

            Submit(login, "alice@example.com", "secret");

            // Changed also waits for the server's answer, which must carry the user from Login to
            // Multiplayer.
            Changed(UIScreen.Multiplayer, UIScreen.Login);
            Assert.Equal("alice", WebService<IUserAuthorization>().User.Name);
            Assert.Equal("alice@example.com", PlayerPrefs.GetString("Email"));
            Assert.Equal("secret", PlayerPrefs.GetString("Password"));
            Assert.Equal(0, PlayerPrefs.GetInt("AuthorizationMethod"));
            Assert.Null(CurrentPopup);
        }

        [Fact]
        public void EmptyFieldsAndWrongPasswordAreRefusedWithAPopup()
        {
            AddUser("alice", "alice@example.com", "secret");
            var login = OpenLoginScreen();

            // An empty field is refused without a server answer: the popup is already current when
            // Submit returns, and OnOk must close it before the next submit.
            Submit(login, "", "secret");
            Assert.Equal("Invalid username", Popup.Title);
            Popup.OnOk();
            Submit(login, "alice@example.com", "");
            Assert.Equal("Invalid password", Popup.Title);
            Popup.OnOk();
            Assert.Null(CurrentPopup);

            Submit(login, "alice@example.com", "wrong");
            // Only a filled-in wrong password reaches the server, so frames must run until the
            // answer comes and its popup appears.
            RunUntilAnswered(() => Popup != null);
            Assert.Equal("Login failed", Popup.Title);
            Assert.Equal("Username or password is wrong.", Popup.Description);
            Assert.Null(WebService<IUserAuthorization>().User);
            Assert.Equal(UIScreen.Login, Screens.Current.Value);
            Assert.Equal("-1", Service<global::Evolution.Webservice.IWebserviceManager>().SessionId);
        }
    }
}
