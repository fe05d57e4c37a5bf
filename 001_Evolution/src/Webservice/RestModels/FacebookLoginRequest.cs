/*
 * Request holding a single id, which only the constructor assigns.
 */
namespace Evolution.Webservice.RestModels
{
    class FacebookLoginRequest
    {

        public string Id { get; private set; }

        public FacebookLoginRequest(string id)
        {
            Id = id;
        }
    }
}
