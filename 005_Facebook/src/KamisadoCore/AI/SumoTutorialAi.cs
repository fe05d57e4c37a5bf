using KamisadoCore.Model;

namespace KamisadoCore.AI
{
    /// <summary>
    /// Black in the Sumo tutorial (Resources/SumoBoardInfo): moves only when the tutorial calls DoMove.
    /// </summary>
    public class SumoTutorialAi : CleverAi
    {
        private static readonly Position[] Script =
        {
            new Position(7, 0), new Position(7, 4),
            new Position(4, 0), new Position(4, 1),
            new Position(3, 0), new Position(0, 3),
            new Position(2, 0), new Position(3, 1)
        };

        internal SumoTutorialAi() : base(1)
        {
        }

        public void DoMove()
        {
            PlayScript(Script);
        }

        internal override void OnTurn()
        {
        }
    }
}
