/*
 * Typed shape of GetChat's data field; Messages may be null.
 */
using System;
using System.Collections.Generic;

namespace Evolution.Chat
{
    [Serializable]
    public class GetChatGETResponse
    {
        public List<ChatMessage> Messages;
    }
}
