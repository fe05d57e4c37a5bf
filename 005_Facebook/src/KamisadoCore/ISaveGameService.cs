/*
 * Stores, lists and deletes saved game states; deletion goes by integer id.
 */
using System.Collections.Generic;
using KamisadoCore.Model;

namespace KamisadoCore
{
    public interface ISaveGameService
    {
        void Savegame(GameStateInfo gameState);
        List<GameStateInfo> GetSavedGames();
        void Delete(int id);
    }
}
