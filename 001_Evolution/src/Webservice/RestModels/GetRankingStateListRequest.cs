/*
 * Request filled by its constructor. The zipCode parameter is stored in the Zipcode field, and
 * that field's casing sets the JSON name.
 */
namespace Evolution.Webservice.RestModels
{
    public class GetRankingStateListRequest
    {
        public GetRankingStateListRequest(int userId, string zipCode, int count)
        {
            UserId = userId;
            Zipcode = zipCode;
            Count = count;
        }

        public int UserId;
        public string Zipcode;
        public int Count;
    }
}
