/*
 * Request body carrying the user id as a string for fetching all sessions.
 */
namespace Evolution.Multiplayer
{
    public class GetAllGameSessionsRequest<T>
    {
        public string UserId { get; set; }
    }
}
