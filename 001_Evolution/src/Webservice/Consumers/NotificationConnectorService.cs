/*
 * Registers and unregisters a device for notifications with the web service. Both methods send the
 * same RegisterForNotificationsGetRequest shape through Consume, filled with the device id, the OS
 * id and the manager's current UserId. Each reports only whether the reply code was OK, and unlike
 * KeyValueService neither parses the status text.
 */
using System;
using Evolution.EVODebug;
using Evolution.Web;
using Evolution.Webservice;
using Evolution.Webservice.Interfaces;
using Evolution.Webservice.RestModels;
using Newtonsoft.Json;

namespace Evolution.Webservice.Consumers
{
    public class NotificationConnectorService : WebConsumerBase, INotificationConnectorService
    {
        public NotificationConnectorService(IWebserviceManager manager) : base(manager)
        {
        }

        #region Implementation of INotificationConnectorService

        /// <summary>
        /// UserId is read from the manager at call time, and with WebserviceManager it stays -1
        /// until a login reply has been handled, so registration belongs after login. The callback
        /// gets true only for StatusCode.OK.
        /// </summary>
        public void StoreServiceId(string deviceId, string osId, Action<bool> callBack = null)
        {
            IHDebug.Logger.Info("Trying to store device id:"+deviceId);
            var payLoad = new RegisterForNotificationsGetRequest
            {
                DeviceId = deviceId,
                Os = osId,
                UserId = _manager.UserId
            };
            _manager.Consume("RegisterForNotification", JsonConvert.SerializeObject(payLoad), 
                (json) =>
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);
                    if (response.code == StatusCode.OK)
                    {
                        if (callBack != null)
                            callBack(true);
                    }
                    else
                    {
                        if (callBack != null)
                            callBack(false);
                    }
                }, true);
        }

        /// <summary>
        /// Mirrors StoreServiceId under the UnregisterForNotification method, with the same payload
        /// type and the same true/false reporting, but it writes no info log.
        /// </summary>
        public void DeleteDeviceId(string deviceId,string osId, Action<bool> callBack = null)
        {
            var payLoad = new RegisterForNotificationsGetRequest
            {
                DeviceId = deviceId,
                Os = osId,
                UserId = _manager.UserId,
            };
            _manager.Consume("UnregisterForNotification", JsonConvert.SerializeObject(payLoad),
                (json) =>
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);
                    if (response.code == StatusCode.OK)
                    {
                        if (callBack != null)
                            callBack(true);
                    }
                    else
                    {
                        if (callBack != null)
                            callBack(false);
                    }
                }, true);
        }

        #endregion
    }
}
