using Evolution.UI.Popup;
using Evolution.UI.ViewControllers;
using Evolution.Webservice.Interfaces;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests.UI
{
    public class AccountTests : GameTest
    {
        private static RegistrationViewController RegistrationScreen(string name, string email, string password, string repeated)
        {
            var registration = SceneObject<RegistrationViewController>();
            // One frame runs before the input handlers are called, so whatever the view does on
            // its first frame happens before the fields are set.
            EngineHost.RunFrame();
            registration.OnUsernameChanged(name);
            registration.OnEmailChanged(email);
            registration.OnPasswordChanged(password);
            registration.OnPasswordVerificationChanged(repeated);
            // Every registration through this helper uses postcode 10115.
            registration.OnZipcodeChanged("10115");
            return registration;
        }

        private TryAutoLoginCommand AutoLogin(System.Collections.Generic.List<string> events)
        {
            var command = SceneObject<TryAutoLoginCommand>(c =>
            {
                // All three events are created here, but only success and failure get listeners.
                // These log into the given list in call order.
                c.LoginSucceeded = new UnityEvent();
                c.LoginFailed = new UnityEvent();
                c.NewerVersionRequired = new UnityEvent();
                c.LoginSucceeded.AddListener(() => events.Add("succeeded"));
                c.LoginFailed.AddListener(() => events.Add("failed"));
            });
            return command;
        }

        private void StoredLogin(string email, string password)
        {
            PlayerPrefs.SetString("Email", email);
            PlayerPrefs.SetString("Password", password);
            PlayerPrefs.SetInt("AuthorizationMethod", 0);
        }

        [Fact]
        public void RegistrationCreatesTheAccountAndOpensMultiplayer()
        {
            StartGame(0f, true, UIScreen.Registration, UIScreen.Multiplayer);
            // The registration click command switches from the main menu to the registration
            // screen.
            Service<ICommand>("RegisterClickedCommand").Invoke();
            Changed(UIScreen.Registration, UIScreen.MainMenu);

            // After submitting, the multiplayer screen follows the registration screen, and the
            // server stores the mail address and postcode.
            RegistrationScreen("bob", "bob@example.com", "pw", "pw").OnSubmit();

            Changed(UIScreen.Multiplayer, UIScreen.Registration);
            Assert.Equal("bob", WebService<IUserAuthorization>().User.Name);
            var user = Server.Store.ByName("bob");
            Assert.Equal("bob@example.com", user.Email);
            Assert.Equal("10115", user.Zipcode);
            Assert.Equal("bob", PlayerPrefs.GetString("Email"));
        }

        [Fact]
        public void RegistrationRefusesMalformedMailMismatchedPasswordsAndATakenName()
        {
            AddUser("bob", "bob@example.com", "pw");
            StartGame();

            // The malformed mail and the password mismatch are refused at once, without waiting
            // for an answer. Only the taken name needs one.
            RegistrationScreen("carl", "carl-at-example", "pw", "pw").OnSubmit();
            Assert.Equal("Invalid e-mail", Popup.Title);
            Popup.OnOk();
            RegistrationScreen("carl", "carl@example.com", "pw", "other").OnSubmit();
            Assert.Equal("The passwords do not match.", Popup.Description);
            Popup.OnOk();
            RegistrationScreen("bob", "bob2@example.com", "pw", "pw").OnSubmit();
            RunUntilAnswered(() => Popup != null);
            Assert.Equal("This name is already taken.", Popup.Title);
            // Only the user added up front is stored, and the screen stays on the main menu.
            Assert.Single(Server.Store.Users);
            Assert.Equal(UIScreen.MainMenu, Screens.Current.Value);
        }

        [Fact]
        public void ForgotPasswordPopupSendsTheLinkOrRefusesAMalformedMail()
        {
            AddUser("alice", "alice@example.com", "secret");
            StartGame();
            var prefab = Prefab<ForgotPasswordViewController>("ForgotPasswordPopup");
            // Below Normal, so the popups it raises come in front of it.
            SceneObject<OpenCustomPopup>(c => { c.Popup = prefab; c.Priority = PopupPriority.Low; }).OnClick();
            var forgot = Assert.IsType<ForgotPasswordViewController>(CurrentPopup);

            // Submitting with no address typed, and then with "alice", both raise the mail error
            // while the reset popup stays current.
            forgot.OnSubmit();
            Assert.Equal("Invalid e-mail", Popup.Title);
            Popup.OnOk();
            forgot.OnEmailAddressChanged("alice");
            forgot.OnSubmit();
            Assert.Equal("Invalid e-mail", Popup.Title);
            Popup.OnOk();
            Assert.Same(forgot, CurrentPopup);

            forgot.OnEmailAddressChanged("alice@example.com");
            forgot.OnSubmit();
            RunUntilAnswered(() => Popup != null);
            Assert.Equal("E-mail sent", Popup.Title);
            // Unity's bool conversion is false for a destroyed object, so the reset popup is gone
            // once the mail is sent.
            Assert.False(forgot);
        }

        [Fact]
        public void LogoutForgetsTheStoredLoginAndShowsTheMainMenu()
        {
            AddUser("alice", "alice@example.com", "secret");
            StoredLogin("alice@example.com", "secret");
            StartGame(0f, true, UIScreen.Multiplayer);
            var events = new System.Collections.Generic.List<string>();
            AutoLogin(events).Invoke();
            // The auto-login is waited for before the logged-in command moves from the main menu
            // to multiplayer.
            RunUntilAnswered(() => events.Count > 0);
            Service<ICommand>("SuccessfullyLoggedInCommand").Invoke();
            Changed(UIScreen.Multiplayer, UIScreen.MainMenu);

            SceneObject<CommandInvoker>(c => c.Command = Commands.LogoutCommand).InvokeCommand();

            // Logout returns from multiplayer to the main menu, deletes both stored login keys and
            // resets the manager's mail to "NotSet".
            Changed(UIScreen.MainMenu, UIScreen.Multiplayer);
            Assert.False(PlayerPrefs.HasKey("Email"));
            Assert.False(PlayerPrefs.HasKey("Password"));
            Assert.Equal("NotSet", Service<global::Evolution.Webservice.IWebserviceManager>().Email);
        }

        [Fact]
        public void AutoLoginUsesTheStoredLoginOrReportsFailure()
        {
            AddUser("alice", "alice@example.com", "secret");
            StartGame();
            var events = new System.Collections.Generic.List<string>();
            var command = AutoLogin(events);

            // With nothing stored, the command fails at once, without waiting.
            command.Invoke();
            Assert.Equal(new[] { "failed" }, events);

            StoredLogin("alice@example.com", "secret");
            // The same command, run again through ExecuteCommandOnEvent at Start, now logs in with
            // the stored mail and password.
            SceneObject<ExecuteCommandOnEvent>(c =>
            {
                c.Commands = new MonoCommand[] { command };
                c.ExecuteOnEvent = ExecuteOn.Start;
            });
            RunUntilAnswered(() => events.Count == 2);
            Assert.Equal("succeeded", events[1]);
            Assert.Equal("alice", WebService<IUserAuthorization>().User.Name);
            Assert.Null(CurrentPopup);
        }

        [Fact]
        public void LostConnectionAsksToReconnectAndLogsInAgain()
        {
            AddUser("alice", "alice@example.com", "secret");
            StoredLogin("alice@example.com", "secret");
            StartGame();
            var events = new System.Collections.Generic.List<string>();
            var autoLogin = AutoLogin(events);
            // The observer is given the auto-login command. Answering Yes later leads to that
            // command's second event.
            SceneObject<ConnectionObserver>(c => c.AutoLoginCommand = autoLogin);
            autoLogin.Invoke();
            // Until the device registration that the login sends is answered too: a second failing request, answered
            // after the reconnect has begun, would drop the queued login.
            RunUntilAnswered(() => events.Count == 1 && Service<global::Evolution.Notifications.INotificationManager>().CanRecieve());

            // The session list refresh is then the one request that finds the session gone; it kills its loading popup
            // after the popup layer was cleared for "Connection lost".
            Server.Store.Sessions.Clear();
            Service<ICommand>("UpdateSessions").Invoke();
            RunUntilAnswered(() => Popup != null);
            Assert.Equal("Connection lost", Popup.Title);
            Assert.Equal("Yes", Popup.Yes);
            Assert.Equal("No", Popup.No);

            // Yes logs in again: the second event is a success, and the server holds one session
            // again.
            Popup.OnOk();
            RunUntilAnswered(() => events.Count == 2);
            Assert.Equal("succeeded", events[1]);
            Assert.Single(Server.Store.Sessions);
        }
    }
}
