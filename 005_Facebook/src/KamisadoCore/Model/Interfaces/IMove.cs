using KamisadoCore.Model.Moves;

namespace KamisadoCore.Model.Interfaces
{
    /// <summary>
    /// Piece is the moving tower, still on its start field until the move is applied. A trivial move
    /// ends where it starts (the zero move of a blocked tower).
    /// </summary>
    public interface IMove
    {
        MoveType Type { get; }
        Piece Piece { get; }
        Position EndPosition { get; }
        Board State { get; set; }
        bool IsTrivial { get; }
    }
}
