namespace KamisadoCore.Model.Moves
{
    /// <summary>
    /// The value is the row offset of a pushed tower: white pushes towards row 0, black towards row 7.
    /// </summary>
    public enum PushDirection
    {
        TowardsRow0 = -1,
        TowardsRow7 = 1
    }
}
