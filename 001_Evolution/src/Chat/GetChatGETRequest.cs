/*
 * JSON body ChatService sends to GetChat; Chat passes 0 before any message.
 */
using System;

namespace Evolution.Chat
{
    [Serializable]
    public class GetChatGETRequest
    {
        public int FriendId;
        public int LastMessageTimestamp;
    }
}
