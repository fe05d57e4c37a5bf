using System;
using System.Linq;
using Evolution;
using Evolution.UI.Popup;
using Evolution.Webservice;
using Evolution.Webservice.Enums;
using Evolution.Webservice.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests.UI
{
    /// <summary>
    /// Base of the UI tests: the game server stand-in on a loopback port and the game's first scene as Unity
    /// would build it (popup layer with its prefabs, Preloader with its PlayMusicClip, screen containers).
    /// </summary>
    public abstract class GameTest : EngineTest
    {
        protected readonly GameServer.Server Server = GameServer.Server.Start(0);
        protected bool AnimatedScreens;
        private GameObject _assets;

        protected static IScreenManager Screens { get { return ServiceContainer.Instance.GetService<IScreenManager>(); } }
        protected static IPopup CurrentPopup { get { return PopupManager.Instance.Current; } }
        protected static ModularPopup Popup { get { return CurrentPopup as ModularPopup; } }

        protected static T Service<T>(string name = null) { return ServiceContainer.Instance.GetService<T>(name); }
        protected static T WebService<T>() { return WebserviceLocator.Instance.GetService<T>(); }

        /// <summary>Builds the scene and activates the Preloader; with untilMainMenu runs the frames until the main menu shows.</summary>
        protected void StartGame(float splashTime = 0f, bool untilMainMenu = true, params UIScreen[] screens)
        {
            foreach (var screen in screens.Union(new[] { UIScreen.SplashScreen, UIScreen.MainMenu }))
                AddScreen(screen);

            var popups = new GameObject("Popups");
            var factory = popups.AddComponent<PopupFactory>();
            factory.prefab = Prefab<ModularPopup>("ModularPopup");
            factory.TutorialPrefab = Prefab<ModularPopup>("TutorialPopup");
            factory.LoadingPopupPrefab = LoadingPopupPrefab();

            var preloaderObject = new GameObject("Preloader");
            preloaderObject.SetActive(false);
            var preloader = preloaderObject.AddComponent<Preloader>();
            preloader.WebserviceUrl = Server.Url;
            preloader.SplashScreenViewTime = splashTime;
            preloaderObject.AddComponent<PlayMusicClip>().Trigger = TriggerSoundOn.Custom;
            preloaderObject.SetActive(true);

            if (untilMainMenu)
                RunUntil(() => Shown(UIScreen.MainMenu), (int) (splashTime * 30) + 60);
        }

        /// <summary>A screen container whose view shows for the screen; with AnimatedScreens the view has a UITransitionController.</summary>
        protected UIScreenContainer AddScreen(UIScreen screen)
        {
            var container = new GameObject(screen + "Container").AddComponent<UIScreenContainer>();
            container.screen = screen;
            container.prefab = AnimatedScreens ? Prefab<UITransitionController>(screen + "View") : Prefab<CanvasGroup>(screen + "View");
            return container;
        }

        protected static bool Shown(UIScreen screen)
        {
            return UnityEngine.Object.FindObjectsOfType<UIScreenContainer>().Any(c => c.screen == screen && c.transform.childCount > 0
                && c.transform.GetChild(0).gameObject.activeSelf);
        }

        /// <summary>Runs until the screen is current (after a server answer, if any), shown and the previous one hidden.</summary>
        protected static void Changed(UIScreen screen, UIScreen previous)
        {
            RunUntilAnswered(() => Screens.Current.Value == screen);
            RunUntil(() => Shown(screen) && Hidden(previous));
            // ScreenManager takes the new visible screens one frame after the hide has ended.
            EngineHost.RunFrames(2);
            Xunit.Assert.Equal(screen, Screens.Current.Value);
        }

        /// <summary>True when no view of the screen is active (its close transition has ended).</summary>
        protected static bool Hidden(UIScreen screen)
        {
            return !Shown(screen);
        }

        /// <summary>The loading popup prefab with its activity icon, as PopupFactory expects it.</summary>
        protected static GameObject LoadingPopupPrefab()
        {
            var loading = Prefab<LoadingPopupView>("LoadingPopup");
            var icon = loading.AddComponent<InstantiatePrefab>();
            icon.Prefab = Prefab<ActivityIndicatorViewController>("LoadingIcon");
            icon.Prefab.GetComponent<ActivityIndicatorViewController>().Image = icon.Prefab.transform;
            loading.GetComponent<LoadingPopupView>().LoadingIconPrefab = icon;
            return loading;
        }

        /// <summary>An inactive object with the component, as a prefab is.</summary>
        protected static GameObject Prefab<T>(string name) where T : Component
        {
            var prefab = new GameObject(name);
            prefab.SetActive(false);
            prefab.AddComponent<T>();
            return prefab;
        }

        /// <summary>A prefab that instantiates active (Awake runs at once), kept under an inactive holder.</summary>
        protected GameObject Asset<T>(string name) where T : Component
        {
            if (_assets == null)
            {
                _assets = new GameObject("Assets");
                _assets.SetActive(false);
            }
            var asset = new GameObject(name);
            asset.transform.SetParent(_assets.transform, false);
            asset.AddComponent<T>();
            return asset;
        }

        /// <summary>A scene object with the component; setup fills its serialized fields before Awake runs.</summary>
        protected static T SceneObject<T>(Action<T> setup = null) where T : Component
        {
            return Child(null, setup);
        }

        /// <summary>A component on a new child of the parent (none: a scene object); setup fills its serialized fields before Awake runs.</summary>
        protected static T Child<T>(GameObject parent, Action<T> setup = null) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            var component = go.AddComponent<T>();
            if (setup != null) setup(component);
            go.SetActive(true);
            return component;
        }

        protected static InputField Input(string text)
        {
            var field = new GameObject("InputField").AddComponent<InputField>();
            field.text = text;
            return field;
        }

        protected static Dropdown Dropdown(params string[] options)
        {
            var dropdown = new GameObject("Dropdown").AddComponent<Dropdown>();
            dropdown.options = options.Select(o => new Dropdown.OptionData(o)).ToList();
            dropdown.captionText.text = options[0];
            return dropdown;
        }

        protected GameServer.UserRecord AddUser(string name, string email, string password)
        {
            var user = new GameServer.UserRecord { Id = Server.Store.Users.Count + 1, Name = name, Email = email, Password = password };
            Server.Store.Users.Add(user);
            return user;
        }

        /// <summary>Logs in with Preloader's services and runs until the server has answered.</summary>
        protected static LoginResponse LogIn(string email, string password)
        {
            return Answer<LoginResponse>(back => WebService<IUserAuthorization>().Login(email, password, back));
        }

        public override void Dispose()
        {
            base.Dispose();
            Server.Dispose();
        }
    }
}
