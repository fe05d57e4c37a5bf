/*
 * Context-menu helper that writes the current board's piece-to-move and both sides' pieces as JSON
 * to a file under Assets/Resources.
 */
using System.IO;
using System.Linq;
using KamisadoCore.Model;
using Newtonsoft.Json;
using UnityEngine;

public class BoardInfoCreator : MonoBehaviour
{
    public const string BOARD_INFO_PATH = "Assets/Resources/";

    public string FileName = "BoardInfo.json";

    [ContextMenu("PrintBoardInfo")]
    public void PrintDeadlockBoardInfo()
    {
        var stateInfo = new BoardStateInfo
        {
            PieceToMove = MonoSingleton<BoardViewController>.Instance.Game.Board.PieceToMove,
            Pieces = MonoSingleton<BoardViewController>.Instance.Game.Board.Pieces[0].Concat(MonoSingleton<BoardViewController>.Instance.Game.Board.Pieces[1]).ToArray()
        };
        
        var data = JsonConvert.SerializeObject(stateInfo);

        var filePath = BOARD_INFO_PATH + FileName;
        // FileMode.Create overwrites any existing file with the same name.
        using (var fileStream = new FileStream(filePath, FileMode.Create))
        {
            using (var writer = new StreamWriter(fileStream))
            {
                writer.Write(data);
            }
        }
    }
}
