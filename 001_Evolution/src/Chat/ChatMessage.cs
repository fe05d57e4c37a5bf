/*
 * One chat message as the chat service returns it; IsMine is set locally.
 */
using System;

namespace Evolution.Chat
{
    [Serializable]
    public class ChatMessage
    {
        public string Username;
        public string Message;
        public int Timestamp;
        public bool IsMine;
    }
}
