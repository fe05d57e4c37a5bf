/*
 * Contract for switching between UIScreen values with optional in and out transitions. It keeps a
 * Stack of ScreenHistoryInfo entries, exposes the current screen as an Observable and registers
 * screen containers.
 */
using System.Collections;
using System.Collections.Generic;
using Evolution.UI;

public interface IScreenManager {

    Stack<ScreenManager.ScreenHistoryInfo> History { get; }

    void ChangeScreen(UIScreen screen, bool dontPushOnStack=false, Transition inTrans=Transition.None, Transition outTrans=Transition.None, TransitionOrder playSynchronously = TransitionOrder.End);
    void GoBack();
    void Clear();
    ScreenManager.ScreenHistoryInfo Pop();
    ScreenManager.ScreenHistoryInfo Top();
    Observable<UIScreen> Current { get; set; }
    void Register(UIScreenContainer uiScreenContainer);
}
