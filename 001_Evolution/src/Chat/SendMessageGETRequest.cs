/*
 * Serializable payload carrying a friend id and message text.
 */
using System;

namespace Evolution.Chat
{
    [Serializable]
    public class SendMessageGETRequest
    {
        public int FriendId;
        public string Message;
    }
}
