/*
 * Checks settings behaviour of the running game. Push device registration follows login and logout
 * on the server store. The profile header shows the logged-in user's data. Option toggles write to
 * the local store and the audio service, and language selection updates every localized text.
 * Where a value must persist, EngineHost.Reset and a second StartGame follow, and the new run must
 * read back what the first one stored.
 */
using System.Linq;
using Evolution;
using Evolution.Interfaces;
using Evolution.Notifications;
using Evolution.UI.ViewControllers;
using Evolution.Webservice.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.UI
{
    public class SettingsTests : GameTest
    {
        [Fact]
        public void DeviceIsRegisteredForPushOnLoginAndUnregisteredOnLogout()
        {
            var alice = AddUser("alice", "alice@example.com", "secret");
            StartGame();

            LogIn("alice@example.com", "secret");
            // The device registration is a later request than the login, so frames run until the
            // server holds one device record of user id and platform.
            RunUntilAnswered(() => Server.Store.Devices.Count == 1);
            Assert.Equal(alice.Id, Server.Store.Devices[0].Item1);
            Assert.Equal("android", Server.Store.Devices[0].Item2);
            RunUntilAnswered(() => Service<INotificationManager>().CanRecieve());

            // The logout command is resolved by name from the service container. Frames run until
            // the server has dropped the device, after which notifications can no longer be
            // received.
            Service<ICommand>("LogoutCommand").Invoke();
            RunUntilAnswered(() => Server.Store.Devices.Count == 0);
            Assert.False(Service<INotificationManager>().CanRecieve());
        }

        [Fact]
        public void ProfileHeaderShowsTheLoggedInUser()
        {
            AddUser("alice", "alice@example.com", "secret").Elo = 1234;
            StartGame();
            // The login uses the user name rather than the email, and the header still shows the
            // user.
            LogIn("alice", "secret");

            var header = SceneObject<UserViewController>();

            Assert.Equal("alice", header.Username);
            Assert.Equal("1", header.Rank);
            // Name and rank are there at once, but the Elo arrives only with a further server
            // answer, so frames must run until it appears.
            RunUntilAnswered(() => header.Elo == "1234");
        }

        [Fact]
        public void OptionsGoToTheStoreAndTheAudioServiceAndAreReadBackOnTheNextStart()
        {
            StartGame();
            var options = SceneObject<OptionsViewModel>();
            // A frame runs so the view model has read the stored options. Every default is on
            // except color blind mode.
            EngineHost.RunFrame();
            Assert.True(options.Music && options.SoundEffects && options.UsePreview && !options.UseColorBlindMode);

            options.Music = false;
            options.SoundEffects = false;
            options.UseColorBlindMode = true;
            options.UsePreview = false;

            // Each setter writes through at once, storing the bool in string form. Switching Music
            // or SoundEffects off sets the matching volume to 0.
            var store = Service<ILocalKeyValueStore>();
            Assert.Equal("False", store.GetValue("SETTINGS", "Music"));
            Assert.Equal("True", store.GetValue("SETTINGS", "UseColorBlindMode"));
            Assert.Equal(0f, Service<IAudioService>().MusicVolume);
            Assert.Equal(0f, Service<IAudioService>().EffectsVolume);

            EngineHost.Reset();
            StartGame();
            // After the restart both volumes are 0 before any OptionsViewModel exists, so startup
            // itself restores them from the store.
            Assert.Equal(0f, Service<IAudioService>().MusicVolume);
            Assert.Equal(0f, Service<IAudioService>().EffectsVolume);
            options = SceneObject<OptionsViewModel>();
            EngineHost.RunFrame();
            Assert.False(options.Music || options.SoundEffects || options.UsePreview);
            Assert.True(options.UseColorBlindMode);
            options.Music = true;
            // Switching Music back on restores the music volume to 1.
            Assert.Equal(1f, Service<IAudioService>().MusicVolume);
        }

        [Fact]
        public void LanguageSelectionSwitchesTheTextsAndIsKeptForTheNextStart()
        {
            StartGame(0f, true, UIScreen.Options);
            var view = UnityEngine.Object.FindObjectsOfType<UIScreenContainer>().First(c => c.screen == UIScreen.Options).prefab;
            // The controller is made a child of the Options view prefab, so it is instantiated
            // when Options shows. The setup hooks the dropdown's onValueChanged to
            // OnSelectionChanged before Awake.
            Child<LanguageSelectionViewController>(view, c =>
            {
                c.Dropdown = Dropdown("German", "English", "French");
                c.Dropdown.transform.SetParent(c.transform, false);
                c.Dropdown.onValueChanged.AddListener(c.OnSelectionChanged);
            });
            var label = SceneObject<LocalizeText>(c =>
            {
                c.gameObject.AddComponent<Text>();
                c.Key = "Yes";
            });
            var results = SceneObject<global::Evolution.UI.Components.LocalizeDropdownItems>(c =>
                c.GetComponent<Dropdown>().options = Dropdown("Won", "Lost", "Draw").options);
            // This dropdown gets its option only after Awake, which checks that items added later
            // are translated too.
            var filledLater = SceneObject<global::Evolution.UI.Components.LocalizeDropdownItems>().GetComponent<Dropdown>();
            filledLater.options.Add(new Dropdown.OptionData("Draw"));
            Screens.ChangeScreen(UIScreen.Options);
            Changed(UIScreen.Options, UIScreen.MainMenu);
            var selection = UnityEngine.Object.FindObjectOfType<LanguageSelectionViewController>();
            // Index 1, English, is the selected language at start.
            Assert.Equal(1, selection.Dropdown.value);
            Assert.Equal(new[] { "German", "English", "French" }, selection.Dropdown.options.ConvertAll(o => o.text));
            Assert.Equal("Yes", label.GetComponent<Text>().text);
            Assert.Equal("Won", results.GetComponent<Dropdown>().options[0].text);

            // Setting value raises onValueChanged, and so OnSelectionChanged. Every localized
            // text, caption and dropdown item must be in German right after, with no frame run.
            selection.Dropdown.value = 0;

            Assert.Equal(SystemLanguage.German, Service<ILocalization>().Language);
            Assert.Equal(new[] { "Deutsch", "Englisch", "Französisch" }, selection.Dropdown.options.ConvertAll(o => o.text));
            Assert.Equal("Deutsch", selection.Dropdown.captionText.text);
            Assert.Equal("Ja", label.GetComponent<Text>().text);
            Assert.Equal(new[] { "Gewonnen", "Verloren", "Unentschieden" }, results.GetComponent<Dropdown>().options.ConvertAll(o => o.text));
            Assert.Equal("Gewonnen", results.GetComponent<Dropdown>().captionText.text);
            Assert.Equal("Unentschieden", filledLater.options[0].text);

            EngineHost.Reset();
            StartGame();
            // The language chosen in the first run is kept through the reset.
            Assert.Equal(SystemLanguage.German, Service<ILocalization>().Language);
            Assert.Equal("Ja", Service<ILocalization>().GetText("Yes"));
        }

        [Fact]
        public void VersionInfoShowsTheShippedVersion()
        {
            StartGame();

            var version = SceneObject<VersionInfoViewModel>();

            Assert.Equal("1.0.1.0", version.VersionNumber);
            Assert.Equal("Built for .NET with the engine stand-in.", version.Notes);
        }
    }
}
