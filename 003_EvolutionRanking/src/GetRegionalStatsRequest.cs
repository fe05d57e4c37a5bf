/*
 * Plain request models whose constructors set every value they carry: a regional stats query by
 * amount and federal state, and a single-user request holding only a user ID.
 */
using Newtonsoft.Json;

namespace Evolution.Ranking
{
    public class GetRegionalStatsRequest
    {
        public GetRegionalStatsRequest(int amount, string federalState)
        {
            Amount = amount;
            FederalState = federalState;
        }

        public int Amount { get; private set; }
        public string FederalState { get; private set; }
    }

    [System.Serializable]
    public class DefaultUserRequest
    {
        public int UserId;

        [JsonConstructor]
        public DefaultUserRequest(int userId)
        {
            UserId = userId;
        }
    }
}
