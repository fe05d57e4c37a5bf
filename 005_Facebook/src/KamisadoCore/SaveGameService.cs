using System.Collections.Generic;
using System.Linq;
using Evolution.Interfaces;
using KamisadoCore.Model;

namespace KamisadoCore
{
    /// <summary>
    /// Saves are keyed by the game's Id, so saving a game again replaces its earlier save.
    /// </summary>
    public class SaveGameService : ISaveGameService
    {
        private readonly IRepository<GameStateInfo> _repository;

        public SaveGameService(IRepository<GameStateInfo> repository)
        {
            _repository = repository;
        }

        public void Savegame(GameStateInfo gameState)
        {
            _repository.Store(gameState.Id, gameState);
        }

        public List<GameStateInfo> GetSavedGames()
        {
            return _repository.GetAll().ToList();
        }

        public void Delete(int id)
        {
            _repository.Remove(id);
        }
    }
}
