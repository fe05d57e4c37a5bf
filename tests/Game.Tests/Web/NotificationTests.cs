using System;
using Evolution.Webservice;
using Evolution.Webservice.Interfaces;
using Xunit;

namespace Game.Tests.Web
{
    public class NotificationTests : WebTest
    {
        [Fact]
        public void Device_RegistersAndUnregistersForPushMessages()
        {
            Registered(Player, "alice");
            var notifications = WebserviceLocator.Instance.GetService<INotificationConnectorService>();

            Assert.True(Wait<bool>(back => notifications.StoreServiceId("device-1", "Android", back)));
            Assert.Contains(Tuple.Create(Player.Manager.UserId, "Android", "device-1"), Server.Store.Devices);

            Assert.True(Wait<bool>(back => notifications.DeleteDeviceId("device-1", "Android", back)));
            Assert.Empty(Server.Store.Devices);
            Assert.False(Wait<bool>(back => notifications.DeleteDeviceId("device-1", "Android", back)));
            Assert.False(Wait<bool>(back => notifications.StoreServiceId("", "Android", back)));
        }
    }
}
