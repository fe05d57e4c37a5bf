using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evolution.Common;
using Evolution.Webservice.Interfaces;
using UnityEngine;

namespace Evolution.Chat
{
    public class Chat
    {
        private const float PollInterval = 0.5f;
        private readonly IChatService _chatService;
        private readonly int _friendId;
        private bool _poll;
        // Each StartPolling begins a new poll loop; a loop left from before ends at its next step.
        private int _loop;
        private Action<ChatMessage> _onMessageAdded;

        public event Action<ChatMessage> OnMessageAdded
        {
            add { _onMessageAdded += value; }
            remove { _onMessageAdded -= value; }
        }

        private List<ChatMessage> _messages = new List<ChatMessage>();
        public Chat(int friendId, IChatService chatService)
        {
            _poll = true;
            _friendId = friendId;
            _chatService = chatService;
            _chatService.GetMessages(_friendId, messages => CallBack(messages, 0), 0);
        }

        public void StartPolling()
        {
            if (_poll)
                return;
            _poll = true;
            Task.Create(CheckForMessage(++_loop), true);
        }

        public void StopPolling()
        {
#if UNITY_EDITOR
            Debug.Log("Canceling Polling");
#endif
            _poll = false;
        }

        private void CallBack(List<ChatMessage> chatMessages, int loop)
        {
            if(!_poll || loop != _loop)
                return;
            if (chatMessages != null)
            {
                var orderedMessages = chatMessages.OrderBy(x => x.Timestamp);
                foreach (var message in orderedMessages)
                {
                    if (_onMessageAdded != null)
                    {
                        _onMessageAdded(message);
                        _messages.Add(message);
                    }
                }
            }
            Task.Create(CheckForMessage(loop), true);
        }

        private IEnumerator CheckForMessage(int loop)
        {
            yield return new WaitForSeconds(PollInterval);
            if (_poll && loop == _loop)
            {
                _chatService.GetMessages(_friendId, messages => CallBack(messages, loop),_messages.Count > 0 ? _messages.Last().Timestamp : 0);
            }
        }

        public void SendMessage(string text, Action onMessageSend)
        {
            _chatService.SendMessage(text, _friendId, onMessageSend);
        }
    }
}
