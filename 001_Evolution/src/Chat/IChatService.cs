/*
 * Callback-based chat contract: send to a friend, fetch messages newer than a timestamp, and get a
 * new-message count.
 */
using System;
using System.Collections.Generic;

namespace Evolution.Chat
{
    public interface IChatService
    {
        void SendMessage(string message, int friendId, Action onMessageSend);
        void GetMessages(int friendId, Action<List<ChatMessage>> callBack, int lastMessageTimestamp = 0);
        void GetNewMessagesCount(int friendId, Action<int> callBack);
    }
}
