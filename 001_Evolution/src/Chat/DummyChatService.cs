/*
 * Serves chat from one in-memory list: the constructor seeds four messages, SendMessage appends
 * one marked as the user's own, and GetMessages filters by timestamp. Friend ids are ignored, so
 * every friend shares the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evolution.Chat;

namespace Evolution.Chat
{
    public class DummyChatService : IChatService
    {
        private static int timestamp = 5;

        private List<ChatMessage> DummyChat;

        public DummyChatService()
        {
            var chat = new List<ChatMessage>();
            // The seed messages are created together, so they normally share one second-resolution
            // timestamp.
            chat.Add(new ChatMessage() { Message = "Hallo Welt", Timestamp = GetUnixTimeStamp(), Username = "Alice", IsMine = true });
            chat.Add(new ChatMessage() { Message = "Hallo Alice", Timestamp = GetUnixTimeStamp(), Username = "Bob", IsMine = false });
            chat.Add(new ChatMessage() { Message = "Wie geht es dir?", Timestamp = GetUnixTimeStamp(), Username = "Alice", IsMine = true });
            chat.Add(new ChatMessage() { Message = "Gut danke!", Timestamp = GetUnixTimeStamp(), Username = "Bob", IsMine = false });
            DummyChat = chat;
        }

        public void SendMessage(string message, int friendId, Action onMessageSend)
        {
            DummyChat.Add(new ChatMessage()
            {
                Message = message,
                Timestamp = GetUnixTimeStamp(),
                Username = "Alice",
                IsMine = true
            });
        }

        public void GetMessages(int friendId, Action<List<ChatMessage>> callBack, int lastMessageTimestamp = 0)
        {
            // Keeps only strictly newer messages: with seeds stamped 1000, passing 1000 returns
            // none, while the default 0 returns all.
            callBack.Invoke(DummyChat.FindAll(x => x.Timestamp > lastMessageTimestamp).ToList());
        }

        public void GetNewMessagesCount(int friendId, Action<int> callBack)
        {
            // Reports a fixed count of 3, whatever the list holds.
            if (callBack != null)
                callBack.Invoke(3);
        }

        private static int GetUnixTimeStamp()
        {
            // The int cast drops fractions of a second.
            return (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        }
    }
}
