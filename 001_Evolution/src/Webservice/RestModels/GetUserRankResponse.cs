/*
 * Base rank reply holding MaxRank and MyRank, extended by the district and state rank replies.
 */
namespace Evolution.Webservice.RestModels
{
    public class GetUserRankResponse
    {
        public int MaxRank;
        public int MyRank;

    }
}
