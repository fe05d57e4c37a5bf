using KamisadoCore.Model.Interfaces;

namespace KamisadoCore.Model
{
    /// <summary>
    /// A human on this device; the view hands over the chosen moves.
    /// </summary>
    public class Player : PlayerBase
    {
        public void ChoseMove(IMove move)
        {
            if (Game != null) Game.Submit(this, move);
        }
    }
}
