using System.Collections.Generic;
using System.Linq;
using Evolution;
using Evolution.Chat;
using Evolution.Interfaces;
using Evolution.Social;
using Xunit;

namespace Game.Tests.Web
{
    public class SocialTests : WebTest
    {
        [Fact]
        public void Friends_FindAddListAndRemove()
        {
            Registered(NewClient(), "bob");
            Registered(NewClient(), "bobby");
            Registered(Player, "alice");
            var friends = ServiceContainer.Instance.GetService<IFriendManager>();

            Assert.Empty(Wait<User[]>(back => friends.GetFriends(back)));
            var found = Wait<User[]>(back => friends.FindFriends("bob", back));
            Assert.Equal(new[] { "bob", "bobby" }, found.Select(u => u.Name));
            Wait(back => friends.AddFriend(found[0], back));
            Assert.True(friends.IsFriend(found[0]));

            Assert.Equal(new[] { "bob" }, Wait<User[]>(back => Player.Social.GetFriends(back)).Select(u => u.Name));
            Assert.Equal(new[] { "bobby" }, Wait<User[]>(back => friends.FindFriends("bob", back)).Select(u => u.Name));

            Wait(back => friends.RemoveFriend(found[0], back));
            Assert.False(friends.IsFriend(found[0]));
            Assert.Empty(Wait<User[]>(back => Player.Social.GetFriends(back)));
        }

        [Fact]
        public void SocialErrors_TakeTheClientsPaths()
        {
            Registered(Player, "alice");
            Wait(back => Player.Social.AddFriend(new User { UserId = 99 }, back));
            Wait(back => Player.Social.RemoveFriend(new User { UserId = 99 }, back));
            Assert.Empty(Wait<User[]>(back => Player.Social.GetFriends(back)));

            Server.Store.Sessions.Clear();
            Assert.Null(Wait<User[]>(back => Player.Social.FindFriend("bob", back)));
            Assert.Null(Wait<User[]>(back => Player.Social.GetFriends(back)));
        }

        [Fact]
        public void Chat_BetweenTwoPlayers()
        {
            var bob = Registered(NewClient(), "bob");
            Registered(Player, "alice");
            var chat = ServiceContainer.Instance.GetService<IChatService>();
            var bobId = bob.Manager.UserId;
            var aliceId = Player.Manager.UserId;

            Wait(back => chat.SendMessage("hi & welcome", bobId, back));
            Wait(back => chat.SendMessage("ready?", bobId, back));

            var received = Wait<List<ChatMessage>>(back => bob.Chat.GetMessages(aliceId, back));
            Assert.Equal(new[] { "hi & welcome", "ready?" }, received.Select(m => m.Message));
            Assert.All(received, m => Assert.False(m.IsMine));
            Assert.All(Wait<List<ChatMessage>>(back => chat.GetMessages(bobId, back)), m => Assert.True(m.IsMine));

            var newer = Wait<List<ChatMessage>>(back => bob.Chat.GetMessages(aliceId, back, received[0].Timestamp));
            Assert.Equal(new[] { "ready?" }, newer.Select(m => m.Message));
            Assert.Empty(Wait<List<ChatMessage>>(back => bob.Chat.GetMessages(aliceId, back, received[1].Timestamp)));

            Assert.Equal(2, Wait<int>(back => bob.Chat.GetNewMessagesCount(aliceId, back)));
            Wait<string>(back => bob.KeyValues.SetValue("Chat_" + aliceId, received[0].Timestamp.ToString(), "CHAT", false, back));
            Assert.Equal(1, Wait<int>(back => bob.Chat.GetNewMessagesCount(aliceId, back)));
        }

        [Fact]
        public void ChatErrors_TakeTheClientsPaths()
        {
            Registered(Player, "alice");
            Wait(back => Player.Chat.SendMessage("", 99, back));

            Server.Store.Sessions.Clear();
            Assert.Null(Wait<List<ChatMessage>>(back => Player.Chat.GetMessages(99, back)));
            Assert.Equal(0, Wait<int>(back => Player.Chat.GetNewMessagesCount(99, back)));
        }
    }
}
