/*
 * Calls the account web service through clients against the loopback server. It checks that user
 * data reflects the server record and that an unpaid premium upgrade is refused. Unknown emails,
 * duplicate registrations, unknown zip codes, an outdated client and a lost session must each
 * return the client's refusal value.
 */
using Evolution.Social;
using Evolution.Webservice.Enums;
using Xunit;

namespace Game.Tests.Web
{
    public class AccountTests : WebTest
    {
        [Fact]
        public void GetUserDataAnswersTheStoredUser_UpgradeUnpaidIsRefused()
        {
            Registered(Player, "frank");
            Server.Store.ByName("frank").Elo = 1234;

            var user = Wait<User>(back => Player.Auth.GetUserData(back));
            Assert.Equal(1234, user.Elo);
            Assert.False(user.HasPremiumAccount);

            Assert.False(Wait<bool>(back => Player.Auth.UpgradeToPremium(back)));
            Assert.False(Player.Auth.User.HasPremiumAccount);
            Assert.False(Server.Store.ByName("frank").Premium);
        }

        [Fact]
        public void AccountErrors_TakeTheClientsPaths()
        {
            // A separate client registers this account first, so the Player client's later
            // registration with the same email counts as a duplicate.
            Registered(NewClient(), "gina");
            Assert.False(Wait<bool>(back => Player.Users.SendNewPassword("nobody@example.com", back)));
            Assert.Equal(RegistrationResponse.UserAlreadyRegistered,
                Wait<RegistrationResponse>(back => Player.Auth.RegisterUser("gina2", "pw", "gina@example.com", "English", "10115", back)));
            Server.Store.AddPlace("10115", "Berlin", "Berlin", "DE", 52.53, 13.38);
            // Only the zip code of the added place is known, so registering with any other is
            // refused as InvalidZipcode.
            Assert.Equal(RegistrationResponse.InvalidZipcode,
                Wait<RegistrationResponse>(back => Player.Auth.RegisterUser("hank", "pw", "hank@example.com", "English", "99999", back)));
            // Raising the server's minimum version above the client's makes login answer
            // NewerVersionRequired. It is set back to 1 so the next registration can succeed.
            Server.MinClientVersion = 2;
            Assert.Equal(LoginResponse.NewerVersionRequired, Wait<LoginResponse>(back => Player.Auth.Login("gina@example.com", "secret", back)));

            Server.MinClientVersion = 1;
            Registered(Player, "hank", "10115");
            var before = Player.Auth.User;
            Server.Store.Sessions.Clear();
            // With the server's sessions cleared, GetUserData answers with the very User object
            // the client already held.
            Assert.Same(before, Wait<User>(back => Player.Auth.GetUserData(back)));
            Assert.False(Wait<bool>(back => Player.Auth.UpgradeToPremium(back)));
        }
    }
}
