/*
 * Payload NotificationConnectorService sends both when registering and when unregistering a
 * device.
 */
namespace Evolution.Webservice.RestModels
{
    class RegisterForNotificationsGetRequest
    {
        public string Os;
        public string DeviceId;
        public int UserId;
    }
}
