/*
 * Exercises the in-app purchase manager on the iOS and Android player platforms, chosen through
 * the UNITY_PLATFORM environment variable before a fresh manager is created. Each test starts a
 * request, checks that nothing arrives during the call itself, then runs engine frames and counts
 * the events that fire: one product list, one failed or cancelled purchase, a restore that lists
 * products but owns nothing. Every test also expects the engine host to have recorded no
 * exceptions. The mapper test checks the two-way mapping between config ids and store SKUs, and
 * what comes back for unknown ones.
 */
using System;
using Evolution.IAP;
using UnityEngine;
using Xunit;

namespace Game.Tests.IAP
{
    public class IAPManagerTests : EngineTest
    {
        /// <summary>
        /// The one config id the mapper knows; its SKU is "unlimited_version".
        /// </summary>
        private static readonly IAPIdentifier Unlimited = new IAPIdentifier { Id = "UnlimitedVersion" };
        /// <summary>
        /// Read at construction, before StartManager overwrites it, so Dispose can put the original
        /// value back.
        /// </summary>
        private readonly string _platform = Environment.GetEnvironmentVariable("UNITY_PLATFORM");

        public override void Dispose()
        {
            // The base resets the engine while the platform is still set, so OnDisable unsubscribes from its store.
            base.Dispose();
            // A null value here removes the variable again.
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", _platform);
        }

        private static IAPManager StartManager(string platform)
        {
            // Set before AddComponent so the new manager already sees this platform when it starts
            // up.
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
            // IAPManager is a singleton for the app's lifetime; each test starts a fresh one.
            typeof(IAPManager).GetProperty("Instance").SetValue(null, null);
            return new GameObject("IAP").AddComponent<IAPManager>();
        }

        [Theory]
        [InlineData("IPhonePlayer")]
        [InlineData("Android")]
        public void ListProducts_ArrivesOnALaterFrame_AndAnswersFromTheList(string platform)
        {
            var manager = StartManager(platform);
            int received = 0;
            manager.ProductListReceivedFromServer += () => received++;

            manager.requestAllProductData();
            // Nothing arrives during the request itself: no event fires and no title exists until
            // the engine runs a frame.
            Assert.Equal(0, received);
            Assert.Null(manager.GetProductTitle(Unlimited));
            EngineHost.RunFrame();

            Assert.Equal(1, received);
            Assert.Equal("unlimited_version", manager.GetProductTitle(Unlimited));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Theory]
        [InlineData("IPhonePlayer")]
        [InlineData("Android")]
        public void Buy_Unpaid_EndsFailedOrCancelled_AndNothingIsOwned(string platform)
        {
            var manager = StartManager(platform);
            int ended = 0, paid = 0;
            // Failure and cancellation feed one counter, so the test passes whichever outcome the
            // platform's store reports.
            manager.ProductPurchaseFailed += reason => ended++;
            manager.ProductPurchaseCancelled += reason => ended++;
            manager.ProductSuccessfullyPurchased += (id, quantity) => paid++;
            // The product list is fetched first, so the purchase below refers to a listed product.
            manager.requestAllProductData();
            EngineHost.RunFrame();

            manager.purchaseProduct(Unlimited, 1);
            Assert.Equal(0, ended);
            // The unpaid purchase must end within two frames, after the call has returned.
            EngineHost.RunFrames(2);

            Assert.Equal(1, ended);
            Assert.Equal(0, paid);
            Assert.False(manager.isProductAlreadyPurchased(Unlimited));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Theory]
        [InlineData("IPhonePlayer")]
        [InlineData("Android")]
        public void Restore_FindsNothingOwned(string platform)
        {
            var manager = StartManager(platform);
            int paid = 0, listed = 0;
            manager.ProductSuccessfullyPurchased += (id, quantity) => paid++;
            manager.ProductListReceivedFromServer += () => listed++;

            // No product request comes first, yet the restore is still expected to produce exactly
            // one product list.
            manager.restoreAllCompletedTransactions();
            EngineHost.RunFrames(2);

            Assert.Equal(1, listed);
            Assert.Equal(0, paid);
            Assert.False(manager.isProductAlreadyPurchased(Unlimited));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void IdMapping_MapsConfigIdsToSkusAndBack()
        {
            Assert.Equal(new[] { "unlimited_version" }, IAPIdentifierDataMapper.allProductAvailableIdentifier());
            Assert.Equal("unlimited_version", IAPIdentifierDataMapper.stringIdentifierFromIAPIdentifier(Unlimited));
            Assert.Equal("UnlimitedVersion", IAPIdentifierDataMapper.identifierFromProductKey("unlimited_version").Id);

            // Unknown ids fail differently in each direction: null for an unknown config id, an
            // identifier named "Unspecified" for an unknown SKU.
            Assert.Null(IAPIdentifierDataMapper.stringIdentifierFromIAPIdentifier(new IAPIdentifier { Id = "Unknown" }));
            Assert.Equal("Unspecified", IAPIdentifierDataMapper.identifierFromProductKey("unknown_sku").Id);
        }
    }
}
