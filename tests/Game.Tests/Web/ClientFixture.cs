/*
 * Builds per-player webservice clients and a test base that runs a local game server and turns
 * callback APIs into return values. Each Client builds one WebserviceManager and hands it to every
 * service it constructs; only the registered client adds those services to WebserviceLocator or
 * ServiceContainer. WebTest starts the server in a field initializer, then builds the registered
 * Player; NewClient adds unregistered clients. Wait blocks on a callback through Answer, then
 * checks that the engine logged no exceptions.
 */
using System;
using Evolution;
using Evolution.Chat;
using Evolution.Implementations;
using Evolution.Interfaces;
using Evolution.Ranking;
using Evolution.Webservice;
using Evolution.Webservice.Consumers;
using Evolution.Webservice.Enums;
using Evolution.Webservice.Interfaces;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests.Web
{
    /// <summary>
    /// One player's client objects, built the way Preloader.Awake builds them. The registered client
    /// goes into WebserviceLocator / ServiceContainer; further players stay outside the locators.
    /// </summary>
    public class Client
    {
        public readonly IWebserviceManager Manager;
        public readonly IKeyValueService KeyValues;
        public readonly ISocialService Social;
        public readonly IUserAuthorization Auth;
        public readonly IRankingService Ranking;
        public readonly IUserService Users;
        public readonly IChatService Chat;
        readonly bool _registered;

        public Client(string url, bool registered)
        {
            _registered = registered;
            Manager = Container<IWebserviceManager>(new WebserviceManager(url, "1"));
            KeyValues = Web<IKeyValueService>(new KeyValueService(Manager));
            // Needs KeyValues, so it must come after that line; it is kept only through the
            // container, so an unregistered client drops it.
            Container<IPlayerPrefs>(new SFPlayerPrefs(KeyValues));
            Social = Web<ISocialService>(new SocialService(Manager));
            Auth = Web<IUserAuthorization>(new UserAuthorization(Manager));
            Ranking = Web<IRankingService>(new RankingService(Manager));
            Users = Web<IUserService>(new UserService(Manager));
            Chat = Container<IChatService>(new ChatService(Manager));
        }

        /// <summary>
        /// When registered, the field keeps whatever AddService returns. Unregistered clients keep
        /// their own objects, so a second player never replaces the first one in the locators.
        /// </summary>
        S Web<S>(S service) { return _registered ? WebserviceLocator.Instance.AddService<S>(service) : service; }

        S Container<S>(S service) { return _registered ? ServiceContainer.Instance.AddService<S>(service) : service; }
    }

    /// <summary>Engine test with a game server stand-in on a free loopback port and helpers to wait for callbacks.</summary>
    public abstract class WebTest : EngineTest
    {
        /// <summary>
        /// Field initializers run before the constructor body, so Server.Url is ready when Player
        /// is built.
        /// </summary>
        protected readonly Server Server = Server.Start(0);
        protected readonly Client Player;

        protected WebTest()
        {
            Player = new Client(Server.Url, true);
        }

        protected Client NewClient()
        {
            return new Client(Server.Url, false);
        }

        /// <summary>Starts a call and runs frames until its callback has fired; returns the value passed to it.</summary>
        protected static T Wait<T>(Action<Action<T>> call)
        {
            var result = Answer(call);
            Assert.Empty(EngineHost.Exceptions);
            return result;
        }

        protected static void Wait(Action<Action> call)
        {
            // Passes true through the generic Wait, so no-value callbacks get the same waiting and
            // exception check.
            Wait<bool>(back => call(() => back(true)));
        }

        protected static Client Registered(Client client, string name, string zipcode = "10115")
        {
            var result = Wait<RegistrationResponse>(back => client.Auth.RegisterUser(name, "secret", name + "@example.com", Application.systemLanguage.ToString(), zipcode, back));
            Assert.Equal(RegistrationResponse.Success, result);
            return client;
        }

        public override void Dispose()
        {
            base.Dispose();
            Server.Dispose();
        }
    }
}
