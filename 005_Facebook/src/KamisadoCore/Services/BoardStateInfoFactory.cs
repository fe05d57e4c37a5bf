using System.Collections.Generic;
using KamisadoCore.Model;

namespace KamisadoCore.Services
{
    /// <summary>
    /// The starting position: every tower on the field of its own colour in its home row, free choice.
    /// </summary>
    public class BoardStateInfoFactory : IBoardStateInfoFactory
    {
        public BoardStateInfo CreateInstance()
        {
            var pieces = new List<Piece>();
            foreach (var row in new[] { 0, Board.Size - 1 })
            {
                for (int x = 0; x < Board.Size; x++)
                {
                    pieces.Add(new Piece(row == 0, new Position(x, row), Board.Field8X8[x, row], 0));
                }
            }
            return new BoardStateInfo { Pieces = pieces.ToArray() };
        }
    }
}
