using System.Linq;
using Evolution.UI;
using Evolution.UI.ViewControllers;
using UnityEngine;
using Xunit;

namespace Game.Tests.UI
{
    public class NavigationTests : GameTest
    {
        public NavigationTests()
        {
            AnimatedScreens = true;
        }

        [Fact]
        public void CommandsChangeTheScreenForEachOrderAndGoBackReturns()
        {
            StartGame(0f, true, UIScreen.Options, UIScreen.Registration, UIScreen.StartOfflineGame);

            // A button's ChangeScreenCommand (Out_In by its other name LeaveEnter), then back with Escape.
            var toOptions = SceneObject<ChangeScreenCommand>(c =>
            {
                c.Screen = UIScreen.Options;
                c.InTransition = Transition.Fade;
                c.OutTransition = Transition.Fade;
                c.PlaySynchroniously = TransitionOrder.LeaveEnter;
            });
            // A mask shown only on Options, destroyed before the change, leaves its child hidden.
            var mask = SceneObject<ActiveInScreenMask>(m => { m.screen = UIScreen.Options; m.prefab = Prefab<CanvasGroup>("OptionsOnly"); });
            EngineHost.RunFrame();
            var masked = mask._instance;
            Object.Destroy(mask);
            EngineHost.RunFrame();
            var menu = Object.FindObjectsOfType<UIScreenContainer>().First(c => c.screen == UIScreen.MainMenu).transform.GetChild(0).GetComponent<CanvasGroup>();
            toOptions.ChangeScreen();
            // The main menu fades out: half a second into the 3 s fade it is still mostly opaque.
            EngineHost.RunFrames(30);
            Assert.True(menu.alpha > 0.5f);
            Changed(UIScreen.Options, UIScreen.MainMenu);
            Assert.False(masked.activeSelf);
            var back = SceneObject<GoBackCommand>();
            EngineHost.PressKey(KeyCode.Escape);
            Changed(UIScreen.MainMenu, UIScreen.Options);
            Assert.Equal(UIScreen.SplashScreen, Screens.Top().From);

            // The registered ChangeUiScreenCommand (Simultaneous), the invoker's command (End through the interface).
            Service<ICommand>("RegisterClickedCommand").Invoke();
            Changed(UIScreen.Registration, UIScreen.MainMenu);
            SceneObject<CommandInvoker>(c => c.Command = Commands.ResumeGameCommand).InvokeCommand();
            Changed(UIScreen.StartOfflineGame, UIScreen.Registration);
            Assert.Equal(3, Screens.History.Count);

            back.gameObject.SetActive(false);
            back.gameObject.SetActive(true);
            back.Invoke();
            Changed(UIScreen.Registration, UIScreen.StartOfflineGame);

            // LogoutCommand (NewOnTop) does not push; the back key on the main menu quits.
            SceneObject<CommandInvoker>(c => c.Command = Commands.LogoutCommand).InvokeCommand();
            Changed(UIScreen.MainMenu, UIScreen.Registration);
            Assert.Equal(2, Screens.History.Count);
            back.gameObject.SetActive(false);
            SceneObject<QuitOnBackButton>();
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunFrame();
            Assert.True(Application.QuitRequested);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
