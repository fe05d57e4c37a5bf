/*
 * Request naming a user id together with a zipcode and a country.
 */
namespace Evolution.Webservice.RestModels
{
    public class GetRankingByZipcodeRequest
    {
        public int UserId;
        public string Zipcode;
        public string Country;
    }
}
