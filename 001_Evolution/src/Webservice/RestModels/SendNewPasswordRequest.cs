/*
 * Request carrying one email address, which only the constructor assigns.
 */
namespace Evolution.Webservice.RestModels
{
    class SendNewPasswordRequest
    {
        public string Email { get; private set; }

        public SendNewPasswordRequest(string email)
        {
            Email = email;
        }
    }
}
