/*
 * Copies a jagged array of pieces into one list row by row, so with 3 columns piece [1][2] lands
 * at index 1*3+2 = 5.
 */
using KamisadoCore.Model;
using System.Collections.Generic;

internal static class Helpers
{
    public static List<Piece> Flatten(Piece[][] array)
    {
        var rows = array.Length;
        var columns = array[0].Length;
        var result = new List<Piece>(rows * columns);
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < columns; j++)
            {
                result.Add(array[i][j]);
            }
        }

        return result;
    }
}
