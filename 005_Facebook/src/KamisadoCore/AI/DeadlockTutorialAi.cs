using KamisadoCore.Model;

namespace KamisadoCore.AI
{
    /// <summary>
    /// Black in the deadlock tutorial (Resources/DeadlockBoardInfo): its forced tower is blocked, so
    /// DoMove plays the only move there is, the zero move.
    /// </summary>
    public class DeadlockTutorialAi : CleverAi
    {
        internal DeadlockTutorialAi() : base(1)
        {
        }

        public void DoMove()
        {
            PlayScript(new Position[0]);
        }

        internal override void OnTurn()
        {
        }
    }
}
