/*
 * Request naming a session id, a language and a user id.
 */
namespace Evolution.Webservice.RestModels
{
    class GetSessionRequest
    {
        public int SessionId;
        public string Language;
        public int UserId;
    }
}
