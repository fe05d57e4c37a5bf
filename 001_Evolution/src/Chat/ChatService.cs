/*
 * Talks to the chat web service through the shared webservice manager: each call turns a small
 * request object into JSON and hands it to Consume along with a response handler. GetMessages and
 * GetNewMessagesCount unwrap the reply's data field into a typed response and pass the result to
 * the caller's callback. SendMessage only signals that a reply came back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evolution.Web;
using Evolution.Webservice;
using Evolution.Webservice.Consumers;
using Evolution.Webservice.Interfaces;
using Newtonsoft.Json;
using UnityEngine;

namespace Evolution.Chat
{
    public class ChatService : WebConsumerBase, IChatService
    {
        public ChatService(IWebserviceManager manager) : base(manager)
        {
        }

        public void SendMessage(string message, int friendId, Action onMessageSend)
        {
            var request = new SendMessageGETRequest()
            {
                Message = message,
                FriendId = friendId
            };

            // The reply body is ignored; onMessageSend runs for any response the manager delivers.
            _manager.Consume("SendMessage", JsonConvert.SerializeObject(request), json => { onMessageSend(); }, true);
        }

        public void GetMessages(int friendId, Action<List<ChatMessage>> callBack, int lastMessageTimestamp = 0)
        {
            var request = new GetChatGETRequest()
            {
                LastMessageTimestamp = lastMessageTimestamp,
                FriendId = friendId
            };

            _manager.Consume("GetChat", JsonConvert.SerializeObject(request), json =>
            {
                try
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);
                    // The untyped data field is written back to JSON and read again as
                    // GetChatGETResponse; if data is null this gives null, the Messages access
                    // below throws, and the catch block reports null.
                    var messageResponse = JsonConvert.DeserializeObject<GetChatGETResponse>(JsonConvert.SerializeObject(response.data));
                    // A null message list is passed on as null; otherwise each message is marked
                    // IsMine when its Username equals the manager's Username, and the same objects
                    // are returned in a new list.
                    if (messageResponse.Messages == null && callBack != null)
                        callBack(messageResponse.Messages);
                    else if(callBack != null)
                        callBack(messageResponse.Messages.Select(x => { x.IsMine =_manager.Username == x.Username; return x; }).ToList());
                }
            catch (Exception e)
            {
                    // Any parse failure is logged and reported as a null list, which Chat treats
                    // as no new messages before it schedules its next poll.
                    Debug.LogError(e);
                    if(callBack != null)
                        callBack(null);
                }
         }, true);
        }

        public void GetNewMessagesCount(int friendId, Action<int> callBack)
        {
            var request = new GetNewMessagesCountGETRequest()
            {
                ChatPartnerId = friendId,
                UserId = _manager.UserId
            };

            _manager.Consume("GetNewMessagesCount", JsonConvert.SerializeObject(request), json =>
            {
                var response = JsonConvert.DeserializeObject<WSResponse>(json);
                // A status other than "OK", or a data field that deserializes to null, is reported
                // as a count of 0.
                if (response.status == "OK")
                {
                    var newMessagesCount = JsonConvert.DeserializeObject<GetNewMessagesCountGETResponse>(JsonConvert.SerializeObject(response.data));
                    if (newMessagesCount == null)
                    {
                        if (callBack != null)
                            callBack(0);
                    }
                    else
                    {
                        if (callBack != null)
                            callBack(newMessagesCount.NewMessagesCount);
                    }
                }
                else
                {
                    if (callBack != null)
                        callBack(0);
                }
            }, false);
        }
    }
}
