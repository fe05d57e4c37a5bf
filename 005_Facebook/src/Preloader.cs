/*
 * Sets up the game at launch. Awake registers local services in Evolution.ServiceContainer and
 * web-backed services in WebserviceLocator, seeds missing settings with defaults and applies the
 * sound settings. It then starts the optional music, ties push notifications to login and logout,
 * starts the splash timer and registers the UI commands under string keys. Start shows the splash
 * screen, and the coroutine switches to the main menu after SplashScreenViewTime seconds. Logging
 * out clears the stored credentials and the saved sessions.
 */
using System;
using Evolution;
using Evolution.Chat;
using Evolution.Common;
using Evolution.Implementations;
using Evolution.Interfaces;
using Evolution.Multiplayer;
using Evolution.Notifications;
using Evolution.Ranking;
using Evolution.Social;
using Evolution.UI;
using Evolution.Webservice;
using Evolution.Webservice.Consumers;
using Evolution.Webservice.Interfaces;
using KamisadoCore;
using KamisadoCore.Model;
using KamisadoCore.Services;
using UnityEngine;
using UnityEngine.SocialPlatforms;



public class Preloader : MonoSingleton<Preloader>
{
	/// <summary>
	/// Seconds between Awake starting the splash coroutine and the switch to the main menu.
	/// </summary>
	public float SplashScreenViewTime = 4f;
	public string WebserviceUrl = "https://highscore.example/kamisado_ws/0_1/";

	private void Awake()
	{
		// Start, the splash coroutine and PlayMusicClip all look this service up.
		ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<IScreenManager>(new ScreenManager());

		// The language comes from the stored "Language" pref, falling back to the name of the
		// device language, and EnumX.Parse turns it into a SystemLanguage.
		ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<ILocalization>(new Localization(EnumX.Parse<SystemLanguage>(PlayerPrefs.GetString("Language", Application.systemLanguage.ToString()), true)));

		// Save games persist through PlayerPrefRepositoryS under the SaveGames key, and sessions
		// use a second one under SessionService.
		ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<ISaveGameService>(new SaveGameService(new PlayerPrefRepositoryS<GameStateInfo>("SaveGames", new Fullserializer())));
		ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<IAudioService>(new AudioService(new MusicPlayer()));

	    // AddService hands back the instance it registered, so this one manager is passed to every
	    // web-backed service below, and they all share its URL and the "1" argument.
	    var webserviceManager = ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<IWebserviceManager>(new WebserviceManager(WebserviceUrl, "1"));

	    var keyValueService = ServiceLocator<WebserviceLocator>.Instance.AddService<IKeyValueService>(new KeyValueService(webserviceManager));
		// SFPlayerPrefs is built on the web key-value service, so it must follow it, and the
		// session manager below takes it as well.
		var playerPrefs = ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<IPlayerPrefs>(new SFPlayerPrefs(keyValueService));

	    ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<IPayloadFactory<GameStateInfo>>(new GameStateInfoFactory());

		ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<IBoardStateInfoFactory>(new BoardStateInfoFactory());

	    ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<IMoveInfoFactory>(new MoveInfoFactory());

	    var socialService = ServiceLocator<WebserviceLocator>.Instance.AddService<ISocialService>(new SocialService(webserviceManager));

        var userAuthorization = ServiceLocator<WebserviceLocator>.Instance.AddService<IUserAuthorization>(new UserAuthorization(webserviceManager));
		// Subscribed at once, so any later logout runs OnLoggedOut.
		userAuthorization.LoggedOut += OnLoggedOut;

		ServiceLocator<WebserviceLocator>.Instance.AddService<ISessionService<GameStateInfo>>(new GameSessionService<GameStateInfo>(webserviceManager));

		var sessionService = ServiceLocator<WebserviceLocator>.Instance.GetService<ISessionService<GameStateInfo>>();
        // The session manager combines the remote session service, a local repository, the web
        // manager and the web-backed player prefs, so those must be registered first.
        ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<IGameSessionManager<GameStateInfo>>(new GameSessionManager<GameStateInfo>(sessionService, new PlayerPrefRepositoryS<GameSession<GameStateInfo>>("SessionService", new Fullserializer()), webserviceManager, playerPrefs));

		ServiceLocator<WebserviceLocator>.Instance.AddService<IRankingService>(new RankingService(webserviceManager));

		ServiceLocator<WebserviceLocator>.Instance.AddService<IUserService>(new UserService(webserviceManager));
		ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<IFriendManager>(new FriendManager(socialService));

	    ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<IChatService>(new ChatService(webserviceManager));

	    // Settings live in a local file written with Json.NET. The try block below seeds and reads
	    // them, and an exception is only logged.
	    var localKeyValueStore = ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<ILocalKeyValueStore>(new LocalKeyValueStore("KeyValueStore.txt", new JsonDotNetSerializer()));
        try
        {
            var useColorBlind = localKeyValueStore.GetValue("SETTINGS", "UseColorBlindMode");
            var usePreview = localKeyValueStore.GetValue("SETTINGS", "UsePreview");

            // An empty or missing value means the setting was never stored, so a default is
            // written: preview on, color-blind mode off, music and sound on.
            if (string.IsNullOrEmpty(usePreview))
            {
                localKeyValueStore.SetValue("SETTINGS", "UsePreview", bool.TrueString, true);
            }

            if (string.IsNullOrEmpty(useColorBlind))
            {
                localKeyValueStore.SetValue("SETTINGS", "UseColorBlindMode", bool.FalseString, true);
            }

            var music = localKeyValueStore.GetValue("SETTINGS", "Music");
            var sound = localKeyValueStore.GetValue("SETTINGS", "SoundEffects");

            if (string.IsNullOrEmpty(music))
            {
                localKeyValueStore.SetValue("SETTINGS", "Music", bool.TrueString, true);
            }

            if (string.IsNullOrEmpty(sound))
            {
                localKeyValueStore.SetValue("SETTINGS", "SoundEffects", bool.TrueString, true);
            }

            // Reads the stored values again, so a first launch gets the defaults just seeded. Any
            // other stored text than "True" means 0.
            ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<IAudioService>().MusicVolume = localKeyValueStore.GetValue("SETTINGS", "Music") == bool.TrueString ? 1 : 0;
            // The same rule applies to effects, so a stored "False" sets EffectsVolume to 0.
            ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<IAudioService>().EffectsVolume = localKeyValueStore.GetValue("SETTINGS", "SoundEffects") == bool.TrueString ? 1 : 0;
        }
        catch (Exception exception)
        {
            // Logging instead of rethrowing lets the rest of the setup, the commands and the
            // splash still run.
            Debug.LogError(exception);
        }

        var musicClip = GetComponent<PlayMusicClip>();

        if (musicClip != null)
        {
            // The clip plays only after the volumes are applied, so a disabled music setting is
            // already in effect.
            musicClip.Play();
        }

        ServiceLocator<WebserviceLocator>.Instance.AddService<INotificationConnectorService>(new NotificationConnectorService(webserviceManager));

        // The notification service is a component, so it needs its own GameObject to live on.
        var notificationServiceHolder = new GameObject("AndroidNotificationService");
        var androidNotificationService = notificationServiceHolder.AddComponent<AndroidNotificationService>();

        // Init gets the connector registered just above, so that registration must come first.
        androidNotificationService.Init(ServiceLocator<WebserviceLocator>.Instance.GetService<INotificationConnectorService>(), "com.dalmevia.kamisado", "YOUR_PUSH_SENDER_ID");

		ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<INotificationManager>(androidNotificationService);

        // Each login registers for remote notifications and each logout unregisters, through the
        // notification manager registered just above.
        ServiceLocator<WebserviceLocator>.Instance.GetService<IUserAuthorization>().LoggedIn += ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<INotificationManager>().RegisterForRemoteNotification;
		ServiceLocator<WebserviceLocator>.Instance.GetService<IUserAuthorization>().LoggedOut += ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<INotificationManager>().UnRegisterForRemoteNotification;

        // The splash wait starts here in Awake, before Start shows the splash screen.
        StartCoroutine(ShowSplashAndContinue());

	    AddCommands();
    }

	 void OnLoggedOut()
    {
        // Removes the stored login pair and calls Clear on the game session manager.
        PlayerPrefs.DeleteKey("Email");
        PlayerPrefs.DeleteKey("Password");
		ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<IGameSessionManager<GameStateInfo>>().Clear();
    }

    /// <summary>
    /// Registers each UI command as an ICommand service under a string key, either a literal or a
    /// Commands enum name. Screen changes reuse ChangeUiScreenCommand with a target screen and its
    /// transitions.
    /// </summary>
    void AddCommands()
    {
	    // A successful login here and a successful registration further down lead to the
	    // Multiplayer screen with identical arguments.
	    ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new ChangeUiScreenCommand(UIScreen.Multiplayer, true, Transition.CrossFade, Transition.CrossFade, TransitionOrder.Simultaneous),
	        "SuccessfullyLoggedInCommand");

	    // A missing player and the register button both lead to the Registration screen with a
	    // fade.
	    ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new ChangeUiScreenCommand(UIScreen.Registration, false, Transition.Fade,
	        Transition.Fade, TransitionOrder.Simultaneous),
	        "PlayerNotFoundCommand");
		ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new ChangeUiScreenCommand(UIScreen.Registration, false, Transition.Fade, Transition.Fade,
		    TransitionOrder.Simultaneous),
		    Commands.RegisterClickedCommand.ToString());

	    ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new SessionListButtonClickedCommand(), "SessionListButtonClickedCommand");
		ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new SaveGameToCurrentSessionCommand(), "SaveGameToCurrentSessionCommand");
        ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new UpdateSessionsCommand(), Commands.UpdateSessions.ToString());
		// Three separate ChallengeUserCommand instances serve the random-challenge,
		// user-element-click and challenge keys.
		ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new ChallengeUserCommand(), Commands.ChallengeRandomUserCommand.ToString());
		ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new ChallengeUserCommand(), "OnUserElementClickedCommand");
		ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new ChallengeUserCommand(), "ChallengeUserCommand");
		ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new LoginWithFacebookCommand(), "OnLoginWithFacebookClickedCommand");

		ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new ChangeUiScreenCommand(UIScreen.Multiplayer, true, Transition.CrossFade, Transition.CrossFade,
			TransitionOrder.Simultaneous),
			"OnSuccessfullyRegistered");

		ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new ChangeUiScreenCommand(UIScreen.FacebookRegistration, false,
			Transition.Fade, Transition.Fade, TransitionOrder.Simultaneous),
			"FacebookLoginSuccessButNoPlayerFoundCommand");

		ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new RegisterWithFacebookCommand(), "RegisterWithFacebookCommand");

	    ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new CreateLiveMatchPopupCommand(), Commands.FindLiveMatch.ToString());

	    ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new LogoutCommand(), Commands.LogoutCommand.ToString());
	    ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new ResumeGameCommand(), Commands.ResumeGameCommand.ToString());
	    // Unlike the other screen changes, this one passes no transition order argument.
	    ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new ChangeUiScreenCommand(UIScreen.StartOfflineGame, false, Transition.Forvards, Transition.Forvards), Commands.StartNewGameButtonClicked.ToString());
	    ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new ForfeitGameCommand(), Commands.ForfeitMatchCommand.ToString());
        ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new DeletePlayerPrefsCommand(), Commands.DeletePlayerPrefsCommand.ToString());
        // Yes in the ranking list's no-postcode popup (RankingListPopulator) opens the change-profile screen.
        ServiceLocator<Evolution.ServiceContainer>.Instance.AddService<Evolution.UI.ViewControllers.ICommand>(new ChangeUiScreenCommand(UIScreen.ChangeProfile), "OnShowNoPostCodePopupYesClicked");
    }

    private void Start()
	{
		// Start runs after Awake, so the screen manager already exists and the wait in the
		// coroutine is already counting.
		ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<IScreenManager>().ChangeScreen(UIScreen.SplashScreen);
	}

    private System.Collections.IEnumerator ShowSplashAndContinue()
	{
		Debug.Log("initialising subsystems");
		// With the default of 4 seconds, the main menu appears about 4 seconds after Awake.
		yield return new WaitForSeconds(SplashScreenViewTime);

		ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<IScreenManager>().ChangeScreen(UIScreen.MainMenu);
	}
}
