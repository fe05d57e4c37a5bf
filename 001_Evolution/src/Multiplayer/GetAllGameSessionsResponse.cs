/*
 * Reply payload holding the session array; Json.NET creates it through the parameterless
 * constructor.
 */
namespace Evolution.Multiplayer
{
    public class GetAllGameSessionsResponse<T>
    {
        public GameSessionResponse<T>[] Sessions { get; set; }

        public GetAllGameSessionsResponse()
        {
        }
    }
}
