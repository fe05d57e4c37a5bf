/*
 * Registers and unregisters the device for remote notifications and signals registration through
 * OnRegistered. CanRecieve reports whether notifications can be received.
 */
using System;
using UnityEngine;
using Evolution.Geo;
using Evolution.Interfaces;
using Evolution.Notifications;
using Evolution.Webservice;
using Evolution.Web;

namespace Evolution.Notifications
{
    public interface INotificationManager
    {
        event Action OnRegistered;
        void RegisterForRemoteNotification();
        void UnRegisterForRemoteNotification();
        bool CanRecieve();
    }
}
