using System;

namespace Evolution.UI
{
    /// <summary>
    /// Plays a panel's open and close animation and calls back when it has ended.
    /// </summary>
    public interface ITransition
    {
        void OpenPanel(Action onOpened = null, Transition transition = Transition.None, float duration = 1f);
        void ClosePanel(bool destroy, Action onClosed, Transition transition = Transition.None, float duration = 1f);
    }
}
