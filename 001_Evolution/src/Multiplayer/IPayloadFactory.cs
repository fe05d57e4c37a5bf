/*
 * Creates the payload of type T for a given game session.
 */
namespace Evolution.Multiplayer
{
    public interface IPayloadFactory<T> where T : IStateConverter
    {
        T CreateInstance(GameSession<T> gameSession);
    }
}
