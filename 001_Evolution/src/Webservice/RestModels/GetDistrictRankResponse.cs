/*
 * Rank reply that adds a City name to the two inherited rank fields.
 */
namespace Evolution.Webservice.RestModels
{
    public class GetDistrictRankResponse : GetUserRankResponse
    {
        public string City;
    }
}
