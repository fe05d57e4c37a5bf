using KamisadoCore.Model;

namespace KamisadoCore.AI
{
    /// <summary>
    /// Black in the first tutorial.
    /// </summary>
    public class SimpleTutorialAi : ScriptedTutorialAi
    {
        internal SimpleTutorialAi() : base(
            new Position(7, 0), new Position(7, 4),
            new Position(1, 0), new Position(1, 3))
        {
        }
    }
}
