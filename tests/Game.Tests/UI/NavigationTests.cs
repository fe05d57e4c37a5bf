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
            toOptions.ChangeScreen();
            Changed(UIScreen.Options, UIScreen.MainMenu);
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
