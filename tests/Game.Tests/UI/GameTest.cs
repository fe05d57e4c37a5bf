using System;
using System.Linq;
using Evolution;
using Evolution.UI.Popup;
using Evolution.Webservice;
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

        protected static IScreenManager Screens { get { return ServiceContainer.Instance.GetService<IScreenManager>(); } }
        protected static IPopup CurrentPopup { get { return PopupManager.Instance.Current; } }
        protected static ModularPopup Popup { get { return CurrentPopup as ModularPopup; } }

        protected static T Service<T>(string name = null) { return ServiceContainer.Instance.GetService<T>(name); }
        protected static T WebService<T>() { return WebserviceLocator.Instance.GetService<T>(); }

        /// <summary>Builds the scene and activates the Preloader; with untilMainMenu runs the frames until the main menu shows.</summary>
        protected Preloader StartGame(float splashTime = 0f, bool untilMainMenu = true, params UIScreen[] screens)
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
            return preloader;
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

        /// <summary>An inactive object with the component, as a prefab is.</summary>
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

        protected static GameObject Prefab<T>(string name) where T : Component
        {
            var prefab = new GameObject(name);
            prefab.SetActive(false);
            prefab.AddComponent<T>();
            return prefab;
        }

        /// <summary>A scene object with the component; setup fills its serialized fields before Awake runs.</summary>
        protected static T SceneObject<T>(Action<T> setup = null) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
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

        /// <summary>Runs frames in real time (the web requests time out in game time) until the condition holds.</summary>
        protected static void RunUntilAnswered(Func<bool> condition, double seconds = 10)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            var last = 0.0;
            while (!condition() && clock.Elapsed.TotalSeconds < seconds)
            {
                System.Threading.Thread.Sleep(2);
                var now = clock.Elapsed.TotalSeconds;
                EngineHost.RunFrame((float) (now - last));
                last = now;
            }
            Xunit.Assert.True(condition(), "no answer within " + seconds + " s");
        }

        public override void Dispose()
        {
            base.Dispose();
            Server.Dispose();
        }
    }
}
