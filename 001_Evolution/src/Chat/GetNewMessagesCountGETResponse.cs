/*
 * Typed shape of GetNewMessagesCount's data; ChatService otherwise reports 0.
 */
using System;

namespace Evolution.Chat
{
    [Serializable]
    public class GetNewMessagesCountGETResponse
    {
        public int NewMessagesCount;
    }
}
