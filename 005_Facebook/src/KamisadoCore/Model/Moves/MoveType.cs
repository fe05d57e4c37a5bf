namespace KamisadoCore.Model.Moves
{
    /// <summary>
    /// SumoPush is the turn a player loses after one of their towers was pushed.
    /// </summary>
    public enum MoveType
    {
        NormalMove,
        PushMove,
        SumoPush,
        ReorderMove
    }
}
