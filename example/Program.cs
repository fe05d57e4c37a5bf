/*
 * Puts a canvas with splash and main-menu screen containers (each given an inactive prefab) into
 * the scene, activates a Preloader aimed at the in-process server, and prints every screen change
 * reported by the screen manager. It then steps frames until the main-menu container's first child
 * is active. The exit code is 0 only when the main menu is shown, the splash is not, and the
 * engine recorded no exceptions.
 */
using System;
using Evolution;
using Evolution.Common;
using UnityEngine;

// Does what Unity does for the game's first scene: builds the scene objects, activates them and runs the frames
// until the main menu is on screen. The game server stand-in runs in this process on a loopback port.
internal static class Program
{
    private static int Main()
    {
        using (var server = GameServer.Server.Start(0))
        {
            Console.WriteLine("game server stand-in at " + server.Url);

            var canvas = new GameObject("Canvas");
            var splash = AddScreen(canvas, UIScreen.SplashScreen, "SplashScreenView");
            var mainMenu = AddScreen(canvas, UIScreen.MainMenu, "MainMenuView");

            var preloaderObject = new GameObject("Preloader");
            // The object stays inactive while its components are added and configured, so that, as
            // in Unity, their Awake and OnEnable run only at the SetActive(true) below, with
            // WebserviceUrl and Trigger already set.
            preloaderObject.SetActive(false);
            var preloader = preloaderObject.AddComponent<Preloader>();
            preloader.WebserviceUrl = server.Url;
            preloaderObject.AddComponent<PlayMusicClip>().Trigger = TriggerSoundOn.Custom;
            preloaderObject.SetActive(true);

            var screens = ServiceLocator<ServiceContainer>.Instance.GetService<IScreenManager>();
            screens.Current.PropertyChanged += screen => Console.WriteLine("[frame " + Time.frameCount + ", " + Time.time.ToString("0.00") + " s] screen: " + screen);

            // At most 600 frames of 1/30 s each, which is 20 s of game time; the loop stops early
            // as soon as the main menu counts as shown.
            for (var frame = 0; frame < 600 && !Shown(mainMenu); frame++)
                EngineHost.RunFrame(1f / 30f);

            Console.WriteLine(Shown(mainMenu) ? "main menu shown" : "main menu not shown");
            return Shown(mainMenu) && !Shown(splash) && EngineHost.Exceptions.Count == 0 ? 0 : 1;
        }
    }

    private static UIScreenContainer AddScreen(GameObject canvas, UIScreen screen, string viewName)
    {
        var prefab = new GameObject(viewName);
        prefab.SetActive(false);
        prefab.AddComponent<UITransitionController>();

        var container = new GameObject(screen + "Container").AddComponent<UIScreenContainer>();
        // Passing false keeps the container's local position, rotation and scale as they are,
        // instead of preserving its world placement under the canvas.
        container.transform.SetParent(canvas.transform, false);
        container.screen = screen;
        container.prefab = prefab;
        return container;
    }

    private static bool Shown(UIScreenContainer container)
    {
        // A container counts as shown when it has at least one child and its first child is active
        // itself; activeSelf ignores whether its parents are active.
        return container.transform.childCount > 0 && container.transform.GetChild(0).gameObject.activeSelf;
    }
}
