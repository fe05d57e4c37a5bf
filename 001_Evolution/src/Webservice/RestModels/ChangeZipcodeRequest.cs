/*
 * Country and zipcode change request for one user id, filled entirely by its constructor.
 */
namespace Evolution.Webservice.RestModels
{
    class ChangeZipcodeRequest
    {
        public int UserId;
        public string Country;
        public string Zipcode;

        public ChangeZipcodeRequest(int userId, string country, string zipcode)
        {
            UserId = userId;
            Country = country;
            Zipcode = zipcode;
        }
    }
}
