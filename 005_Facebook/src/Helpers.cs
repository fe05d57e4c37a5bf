using KamisadoCore.Model;
using System.Collections.Generic;

internal static class Helpers
{
    /// <summary>
    /// Assumes a rectangular, non-empty array: every row uses the length of row 0, so an empty
    /// array throws and shorter rows throw.
    /// </summary>
    public static List<Piece> UsingForLoop(Piece[][] array)
    {
        var l1 = array.Length;
        var l2 = array[0].Length;
        // Capacity is rows times columns, for example 8 by 8 gives 64, so Add never resizes.
        var result = new List<Piece>(l1 * l2);
        for (int i = 0; i < l1; i++)
        {
            for (int j = 0; j < l2; j++)
            {
                result.Add(array[i][j]);
            }
        }

        return result;
    }
}
