/*
 * Checks that friend calls from a registered client complete, and that social and chat queries
 * give null, or zero for the count, once the server's sessions are cleared.
 */
using System.Collections.Generic;
using Evolution.Chat;
using Evolution.Social;
using Xunit;

namespace Game.Tests.Web
{
    public class SocialTests : WebTest
    {
        [Fact]
        public void SocialAndChatErrors_TakeTheClientsPaths()
        {
            Registered(Player, "alice");
            // No result is asserted for adding or removing user 99; only returning matters.
            Wait(back => Player.Social.AddFriend(new User { UserId = 99 }, back));
            Wait(back => Player.Social.RemoveFriend(new User { UserId = 99 }, back));

            // Registration comes first, so the following calls are made by a known player whose
            // server sessions are gone.
            Server.Store.Sessions.Clear();
            Assert.Null(Wait<User[]>(back => Player.Social.FindFriend("bob", back)));
            Assert.Null(Wait<User[]>(back => Player.Social.GetFriends(back)));
            Assert.Null(Wait<List<ChatMessage>>(back => Player.Chat.GetMessages(99, back)));
            Assert.Equal(0, Wait<int>(back => Player.Chat.GetNewMessagesCount(99, back)));
        }
    }
}
