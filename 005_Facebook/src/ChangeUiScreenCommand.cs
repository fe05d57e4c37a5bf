/*
 * Command that stores a target screen and transition settings from its constructor. Each Invoke
 * logs the screen and hands those settings to the screen manager. By default the screen is pushed
 * on the stack, with no transitions and no waiting between them. The args parameter is ignored.
 */
using Evolution;
using Evolution.UI;
using Evolution.UI.ViewControllers;
using UnityEngine;

public class ChangeUiScreenCommand : ICommand
{
    private readonly UIScreen _screen;
    private readonly bool _dontPushOnStack;
    private readonly Transition _inTransition;
    private readonly Transition _outTransition;
    private readonly TransitionOrder _playSynchroniously;

    public ChangeUiScreenCommand(UIScreen screen, bool dontPushOnStack = false, Transition inTransition = Transition.None, Transition outTransition = Transition.None, TransitionOrder playSynchroniously = TransitionOrder.WithoutWait)
    {
        _dontPushOnStack = dontPushOnStack;               
        _screen = screen;
        _inTransition = inTransition;
        _outTransition = outTransition;
        _playSynchroniously = playSynchroniously;
    }

    public void Invoke(object args = null)
    {
        Debug.Log("Changing UI ScreeN: " + _screen);
        // The screen manager is looked up on every call rather than kept from construction.
        Singleton<ServiceContainer>.Instance.GetService<IScreenManager>().ChangeScreen(_screen, _dontPushOnStack, _inTransition, _outTransition,
                _playSynchroniously);
    }

}
