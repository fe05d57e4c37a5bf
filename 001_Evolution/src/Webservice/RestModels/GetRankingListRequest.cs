/*
 * Request carrying a count and the requesting user id.
 */
namespace Evolution.Webservice.RestModels
{
    public class GetRankingListRequest
    {
        public int Count;
        public int UserId;
    }
}
