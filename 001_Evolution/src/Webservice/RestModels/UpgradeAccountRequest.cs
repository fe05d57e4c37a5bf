/*
 * Request carrying only the user id of the account.
 */
namespace Evolution.Webservice.RestModels
{
    class UpgradeAccountRequest
    {
        public int UserId;
    }
}
