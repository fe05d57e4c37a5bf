/*
 * Reports final scores and maps a session status plus give-up and turn flags to a SessionStatus.
 */
using Evolution.Webservice.Enums;

namespace Evolution.Multiplayer
{
    public interface IStateConverter
    {
        int GetFinalScore(bool isOpponent);
        bool PlayedTillEnd { get; }
        SessionStatus GetStatus(GameSessionStatus status, bool userHasGivenUp, bool opponentHasGivenUp, bool isMyTurn);
    }
}
