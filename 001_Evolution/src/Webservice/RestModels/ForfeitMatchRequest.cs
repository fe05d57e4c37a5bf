/*
 * Request pairing a user id with a session id, both ints.
 */
namespace Evolution.Webservice.RestModels
{
    public class ForfeitMatchRequest {
        public int UserId;
        public int SessionId;
    }
}
