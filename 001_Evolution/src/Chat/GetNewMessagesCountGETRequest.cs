/*
 * JSON body ChatService sends to GetNewMessagesCount for one chat partner.
 */
using System;

namespace Evolution.Chat
{
    [Serializable]
    public class GetNewMessagesCountGETRequest
    {
        public int UserId;
        public int ChatPartnerId;
    }
}
