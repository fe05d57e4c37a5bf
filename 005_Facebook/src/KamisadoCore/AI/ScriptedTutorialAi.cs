using System.Linq;
using KamisadoCore.Model;
using KamisadoCore.Model.Rules;

namespace KamisadoCore.AI
{
    /// <summary>
    /// A tutorial opponent: moves only when the tutorial calls DoMove, and then plays its script, given as
    /// pairs of start and end field; a step that is not legal falls back to the first legal move.
    /// </summary>
    public abstract class ScriptedTutorialAi : CleverAi
    {
        private readonly Position[] _script;
        private int _step;

        internal ScriptedTutorialAi(params Position[] script) : base(1)
        {
            _script = script;
        }

        public void DoMove()
        {
            var moves = MoveRules.GetAllMoves(Game.Board);
            var step = 2 * _step;
            var move = step + 1 < _script.Length
                ? moves.FirstOrDefault(m => m.Piece.Position == _script[step] && m.EndPosition == _script[step + 1])
                : null;
            if (Game.Submit(this, move ?? moves.FirstOrDefault()))
            {
                _step++;
            }
        }

        internal override void OnTurn()
        {
        }
    }
}
