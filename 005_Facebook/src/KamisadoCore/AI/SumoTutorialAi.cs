/*
 * Scripted black opponent for the Sumo tutorial: four steps given as start and end field pairs,
 * played one per successful DoMove.
 */
using KamisadoCore.Model;

namespace KamisadoCore.AI
{
    /// <summary>
    /// Black in the Sumo tutorial (Resources/SumoBoardInfo).
    /// </summary>
    public class SumoTutorialAi : ScriptedTutorialAi
    {
        internal SumoTutorialAi() : base(
            new Position(7, 0), new Position(7, 4),
            new Position(4, 0), new Position(4, 1),
            new Position(3, 0), new Position(0, 3),
            new Position(2, 0), new Position(3, 1))
        {
        }
    }
}
