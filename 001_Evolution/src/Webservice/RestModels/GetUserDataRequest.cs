/*
 * Request carrying one user id, which only the constructor assigns.
 */
namespace Evolution.Webservice.RestModels
{
    class GetUserDataRequest
    {
        public int UserId { get; private set; }

        public GetUserDataRequest(int userId)
        {
            UserId = userId;
        }
    }
}
