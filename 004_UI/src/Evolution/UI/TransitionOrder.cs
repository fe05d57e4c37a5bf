namespace Evolution.UI
{
    /// <summary>
    /// The order of the new screen's show and the old screen's hide in ScreenManager.ChangeScreen.
    /// The names after the first block are the other names callers use for the same order.
    /// </summary>
    public enum TransitionOrder
    {
        In_Out,
        Out_In,
        Synchronously,

        Simultaneous = Synchronously,
        WithoutWait = Synchronously,
        End = Synchronously,
        LeaveEnter = Out_In,
        ScreenChange = Out_In,
        NewOnTop = In_Out
    }
}
