/*
 * City ranking reply: the ranked users, the caller's rank, the highest rank and the city.
 */
using Evolution.Social;

namespace Evolution.Webservice.RestModels
{
    public class GetRankingListByCityResponse
    {
        public UserRankElement[] Users;
        public int MyRank;
        public int MaxRank;
        public string City;
    }

}
