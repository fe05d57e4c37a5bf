namespace KamisadoCore.AI
{
    /// <summary>
    /// Black in the deadlock tutorial (Resources/DeadlockBoardInfo): its forced tower is blocked, so
    /// DoMove plays the only move there is, the zero move.
    /// </summary>
    public class DeadlockTutorialAi : ScriptedTutorialAi
    {
        internal DeadlockTutorialAi()
        {
        }
    }
}
