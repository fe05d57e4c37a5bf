using KamisadoCore.Model;

namespace KamisadoCore.AI
{
    /// <summary>
    /// Black in the first tutorial: moves only when the tutorial calls DoMove.
    /// </summary>
    public class SimpleTutorialAi : CleverAi
    {
        private static readonly Position[] Script =
        {
            new Position(7, 0), new Position(7, 4),
            new Position(1, 0), new Position(1, 3)
        };

        internal SimpleTutorialAi() : base(1)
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
