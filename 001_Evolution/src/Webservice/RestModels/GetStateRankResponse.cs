/*
 * Rank reply that adds a FederalState name to the two inherited rank fields.
 */
namespace Evolution.Webservice.RestModels
{
    public class GetStateRankResponse : GetUserRankResponse
    {
        public string FederalState;

    }
}
