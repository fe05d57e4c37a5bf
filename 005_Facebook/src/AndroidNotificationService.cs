using System;
using Evolution.Webservice.Interfaces;
using UnityEngine;

namespace Evolution.Notifications
{
    /// <summary>
    /// Registers this device for push notifications with the game server while a user is logged in
    /// (RegisterForRemoteNotification on LoggedIn, UnRegisterForRemoteNotification on LoggedOut).
    /// </summary>
    public class AndroidNotificationService : MonoBehaviour, INotificationManager
    {
        private const string Os = "android";
        private const string TokenKey = "PushDeviceToken";

        private INotificationConnectorService _connector;
        private string _packageName;
        private string _senderId;
        private bool _registered;

        public event Action OnRegistered;

        public void Init(INotificationConnectorService connector, string packageName, string senderId)
        {
            _connector = connector;
            _packageName = packageName;
            _senderId = senderId;
        }

        /// <summary>
        /// No platform push service hands out a token for the sender id here: the token is made once
        /// per installation from the package name, the sender id and a new GUID, and kept in PlayerPrefs.
        /// </summary>
        private string DeviceToken
        {
            get
            {
                var token = PlayerPrefs.GetString(TokenKey, "");
                if (token == "")
                {
                    token = _packageName + ":" + _senderId + ":" + Guid.NewGuid().ToString("N");
                    PlayerPrefs.SetString(TokenKey, token);
                    PlayerPrefs.Save();
                }
                return token;
            }
        }

        public void RegisterForRemoteNotification()
        {
            _connector.StoreServiceId(DeviceToken, Os, success =>
            {
                _registered = success;
                if (success && OnRegistered != null)
                    OnRegistered();
            });
        }

        public void UnRegisterForRemoteNotification()
        {
            _registered = false;
            _connector.DeleteDeviceId(DeviceToken, Os);
        }

        public bool CanRecieve()
        {
            return _registered;
        }
    }
}
