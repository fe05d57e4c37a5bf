/*
 * Tests the in-game chat between the two players of a running session. OpenChatUi builds the chat
 * view, its controller and the chat button on a player's root, Open makes a chat visible, Send
 * posts a text and waits until the server stores it, and Texts reads the shown messages as "user:
 * text". The scenario follows messages both ways, the unread count on the button, the read times
 * the server keeps for each user, and a view toggled while its poll waits, which must still show a
 * new message once.
 */
using System.Linq;
using Evolution.Chat;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Online
{
    public class ChatTests : OnlineTest
    {
        /// <summary>The InGame screen's chat: the chat view (closed, so disabled), its controller and the chat button.</summary>
        private InGameChatController OpenChatUi(Player p, out ChatButtonViewController button)
        {
            button = Child<ChatButtonViewController>(p.Root);
            // The view starts disabled, the state of a closed chat; Open enables it later.
            var view = Child<ChatViewController>(p.Root, v =>
            {
                v.enabled = false;
                v.Container = new GameObject("Messages");
                v.MessagePrefab = MessagePrefab;
                v.InputField = Input("");
                // The input field gets its own text component here, added to its object.
                v.InputField.textComponent = v.InputField.gameObject.AddComponent<Text>();
                v.scrollRect = Child<ScrollRect>(p.Root);
            });
            var chat = Child<InGameChatController>(p.Root, c => c.ChatViewController = view);
            // Lets the new components start before the caller uses them.
            Settle();
            return chat;
        }

        private static void Open(InGameChatController chat)
        {
            // A chat counts as open only with both the controller flag and the view enabled.
            chat.IsVisible = true;
            chat.ChatViewController.enabled = true;
        }

        private void Send(InGameChatController chat, string text)
        {
            // Counting first means the wait below ends on exactly this message.
            var count = Server.Store.Messages.Count;
            chat.ChatViewController.InputField.text = text;
            chat.ChatViewController.SendMessage();
            // The input is cleared as soon as the text is sent, before the server has answered.
            Assert.Equal("", chat.ChatViewController.InputField.text);
            RunUntilAnswered(() => Server.Store.Messages.Count == count + 1);
        }

        private static string[] Texts(InGameChatController chat)
        {
            return chat.ChatViewController.Messages.Select(m => m.User.text + ": " + m.Text.text).ToArray();
        }

        [Fact]
        public void MessagesGoBetweenThePlayersAndTheButtonCountsTheUnreadOnes()
        {
            var alice = Join("alice");
            var bob = Join("bob");
            var id = Running(alice, bob);
            Use(alice);
            Refresh();
            // The chat is enabled before a session is active; opening the session sets it up.
            var aliceChat = OpenChatUi(alice, out var aliceButton);
            // The session is opened after the chat exists, and that sets the chat's title to the
            // opponent's name.
            Open(alice, id);
            Assert.Equal("bob", aliceChat.ChatTitle);
            Assert.False(aliceButton.ShowIcon);
            Open(aliceChat);
            Send(aliceChat, "hi & good luck #1");

            Use(bob);
            Refresh();
            Open(bob, id);
            // Bob's chat is built after the session opens, and his button still counts alice's
            // earlier message as unread.
            var bobChat = OpenChatUi(bob, out var bobButton);
            Assert.True(bobButton.gameObject.activeSelf && bobButton.ShowIcon);
            Assert.Equal("1", bobButton.NewMessageCount);
            Use(alice);
            Send(aliceChat, "ready?");
            Use(bob);
            Refresh();
            // Bob's refresh raises his unread count to 2.
            Assert.Equal("2", bobButton.NewMessageCount);

            // Clicking resets the count and hides the icon, and the server later stores a read
            // time for bob under CHAT and the key Chat_ followed by alice's id.
            bobButton.OnClick();
            Assert.Equal("0", bobButton.NewMessageCount);
            Assert.False(bobButton.ShowIcon);
            RunUntilAnswered(() => Server.Store.User(bob.Id).Value("CHAT", "Chat_" + alice.Id) > 0);
            Open(bobChat);
            // Opening the chat loads both earlier messages from the server.
            RunUntilAnswered(() => bobChat.ChatViewController.Messages.Count == 2);
            Assert.Equal(new[] { "alice: hi & good luck #1", "alice: ready?" }, Texts(bobChat));
            Send(bobChat, "yes");

            Use(alice);
            // Bob's reply reaches alice's open chat without a Refresh, only by running frames.
            RunUntilAnswered(() => aliceChat.ChatViewController.Messages.Count == 3);
            Assert.Equal(new[] { "alice: hi & good luck #1", "alice: ready?", "bob: yes" }, Texts(aliceChat));
            // Alice's open chat tells the server when she last read it.
            RunUntilAnswered(() => Server.Store.User(alice.Id).Value("CHAT", "Chat_" + bob.Id) > 0);

            // The chat closed and opened again while its poll waits: one poll goes on, so a new message comes once.
            Use(bob);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // For 1.5 seconds the test holds the store's lock while it toggles bob's view and adds
            // a message stamped with the current Unix time; the following 1.5 seconds let it
            // arrive.
            lock (Server.Store)
            {
                bobChat.ChatViewController.enabled = false;
                bobChat.ChatViewController.enabled = true;
                Server.Store.Messages.Add(new GameServer.ChatRecord { From = alice.Id, To = bob.Id, Text = "again", Timestamp = Server.Store.ChatStamp((int) System.DateTimeOffset.UtcNow.ToUnixTimeSeconds()) });
                RunUntilAnswered(() => clock.Elapsed.TotalSeconds > 1.5);
            }
            RunUntilAnswered(() => clock.Elapsed.TotalSeconds > 3);
            // "again" must appear once, after the three earlier messages.
            Assert.Equal(new[] { "alice: hi & good luck #1", "alice: ready?", "bob: yes", "alice: again" }, Texts(bobChat));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
