/*
 * Starts the game with a 4 s splash screen and drives the Preloader's startup frame by frame. The
 * splash must stay current until its time has passed, then the main menu replaces it. Afterwards
 * every listed service, web service and named command must be registered. The default settings
 * must be seeded in the local key-value store, with music at full volume.
 */
using Evolution;
using Evolution.Chat;
using Evolution.Interfaces;
using Evolution.Multiplayer;
using Evolution.Notifications;
using Evolution.Ranking;
using Evolution.Social;
using Evolution.UI.ViewControllers;
using Evolution.Webservice;
using Evolution.Webservice.Interfaces;
using KamisadoCore;
using KamisadoCore.Model;
using KamisadoCore.Services;
using UnityEngine;
using Xunit;

namespace Game.Tests.UI
{
    public class StartTests : GameTest
    {
        [Fact]
        public void PreloaderRegistersServicesAndCommandsSeedsSettingsAndGoesFromSplashToMainMenu()
        {
            var screens = new System.Collections.Generic.List<UIScreen>();
            // untilMainMenu is false, so the test runs the frames itself. The handler attached
            // after StartGame still records the switch to the splash screen.
            StartGame(4f, false);
            Screens.Current.PropertyChanged += screens.Add;

            RunUntil(() => Shown(UIScreen.SplashScreen), 10);
            Assert.Equal(UIScreen.SplashScreen, Screens.Current.Value);
            // 100 frames of 1/30 s come to about 3.3 s, short of the 4 s splash, so the splash
            // stays current.
            EngineHost.RunFrames(100, 1f / 30f);
            Assert.Equal(UIScreen.SplashScreen, Screens.Current.Value);
            // Up to 30 more frames, about one more second, pass the 4 s mark and let the main menu
            // show.
            RunUntil(() => Shown(UIScreen.MainMenu), 30);
            Assert.False(Shown(UIScreen.SplashScreen));
            // Exactly two changes are expected: to the splash screen and then to the main menu.
            Assert.Equal(new[] { UIScreen.SplashScreen, UIScreen.MainMenu }, screens);
            Assert.True(Time.time >= 4f);

            Assert.NotNull(Service<IScreenManager>());
            Assert.NotNull(Service<ILocalization>());
            Assert.NotNull(Service<ISaveGameService>());
            Assert.NotNull(Service<IAudioService>());
            Assert.NotNull(Service<IWebserviceManager>());
            Assert.NotNull(Service<IPlayerPrefs>());
            Assert.NotNull(Service<IPayloadFactory<GameStateInfo>>());
            Assert.NotNull(Service<IBoardStateInfoFactory>());
            Assert.NotNull(Service<IMoveInfoFactory>());
            Assert.NotNull(Service<IGameSessionManager<GameStateInfo>>());
            Assert.NotNull(Service<IFriendManager>());
            Assert.NotNull(Service<IChatService>());
            Assert.NotNull(Service<ILocalKeyValueStore>());
            Assert.IsType<AndroidNotificationService>(Service<INotificationManager>());
            Assert.NotNull(WebService<IKeyValueService>());
            Assert.NotNull(WebService<ISocialService>());
            Assert.NotNull(WebService<IUserAuthorization>());
            Assert.NotNull(WebService<ISessionService<GameStateInfo>>());
            Assert.NotNull(WebService<IRankingService>());
            Assert.NotNull(WebService<IUserService>());
            Assert.NotNull(WebService<INotificationConnectorService>());
            // Each of these command names must resolve to a registered ICommand.
            foreach (var key in new[] { "SuccessfullyLoggedInCommand", "PlayerNotFoundCommand", "RegisterClickedCommand",
                "SessionListButtonClickedCommand", "SaveGameToCurrentSessionCommand", "UpdateSessions", "ChallengeRandomUserCommand",
                "OnUserElementClickedCommand", "ChallengeUserCommand", "OnLoginWithFacebookClickedCommand", "OnSuccessfullyRegistered",
                "FacebookLoginSuccessButNoPlayerFoundCommand", "RegisterWithFacebookCommand", "FindLiveMatch", "LogoutCommand",
                "ResumeGameCommand", "ForfeitMatchCommand", "DeletePlayerPrefsCommand" })
                Assert.NotNull(Service<ICommand>(key));

            var settings = Service<ILocalKeyValueStore>();
            // Defaults are seeded as strings: preview, music and sound effects on, color blind
            // mode off.
            Assert.Equal("True", settings.GetValue("SETTINGS", "UsePreview"));
            Assert.Equal("False", settings.GetValue("SETTINGS", "UseColorBlindMode"));
            Assert.Equal("True", settings.GetValue("SETTINGS", "Music"));
            Assert.Equal("True", settings.GetValue("SETTINGS", "SoundEffects"));
            Assert.Equal(1f, Service<IAudioService>().MusicVolume);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
