/*
 * Request body carrying a list of game sessions for one batch update.
 */
namespace Evolution.Multiplayer
{
    using System.Collections.Generic;

    public class BatchUpdateSessionRequest<T> where T : IStateConverter
    {
        public List<GameSession<T>> GameSessions { get; set; }
    }
}
