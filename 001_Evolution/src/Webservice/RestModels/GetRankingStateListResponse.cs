/*
 * State ranking reply: the ranked users, the caller's rank, the highest rank and the federal
 * state.
 */
using Evolution.Social;

namespace Evolution.Webservice.RestModels
{
    public class GetRankingStateListResponse
    {
        public UserRankElement[] Users;
        public int MyRank;
        public int MaxRank;
        public string FederalState;
    }

}
