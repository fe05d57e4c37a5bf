/*
 * Unity UI component that shows one friend's chat. It creates a Chat, turns each message the Chat
 * reports into an instance of MessagePrefab under Container, and keeps the view scrolled to the
 * bottom. Enabling and disabling the component resumes and pauses the Chat's polling.
 */
using System.Collections.Generic;
using Evolution.Webservice.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Evolution.Chat
{
    public class ChatViewController : MonoBehaviour
    {

        public GameObject Container;
        public GameObject MessagePrefab;
        public InputField InputField;
        public List<MessageViewController> Messages = new List<MessageViewController>(); 
        private Chat _chat;
        public ScrollRect scrollRect;
        public Chat Chat
        {
            get
            {
                return _chat;
            }
        }

        public void Init(int friendId, IChatService chatService)
        {
            _chat = new Chat(friendId, chatService);
            _chat.OnMessageAdded += OnMessageAdded;
        }

        /// <summary>
        /// With startPolling false, polling stops right after construction, and OnEnable later
        /// restarts it through StartPolling.
        /// </summary>
        public void Init(int friendId, IChatService chatService, bool startPolling)
        {
            _chat = new Chat(friendId, chatService);
            _chat.OnMessageAdded += OnMessageAdded;
            if(!startPolling)
                _chat.StopPolling();
        }

        private void OnMessageAdded(ChatMessage message)
        {
            var messageObject = Instantiate(MessagePrefab);
            // Passing false to SetParent keeps the prefab's local layout instead of its world
            // position.
            messageObject.GetComponent<RectTransform>().SetParent(Container.transform, false);
                messageObject.transform.SetAsLastSibling();
            var msg = messageObject.GetComponent<MessageViewController>();
            msg.Init(message);
            Messages.Add(msg);
            // The canvas is rebuilt before scrolling so the content size includes the new entry; a
            // normalized position of 0 is the bottom.
            Canvas.ForceUpdateCanvases();
            scrollRect.verticalNormalizedPosition = 0;
            Canvas.ForceUpdateCanvases();
        }

        public void SendMessage()
        {
            _chat.SendMessage(InputField.text, () => { });
            InputField.textComponent.text = "";
            InputField.text = "";
        }

        /// <summary>
        /// The null checks cover enable and disable events that arrive before Init has created the
        /// Chat.
        /// </summary>
        public void OnDisable()
        {
            if(_chat != null)
                _chat.StopPolling();
        }

        public void OnEnable()
        {
            if(_chat != null)
                _chat.StartPolling();
        }

        /// <summary>
        /// Only the views are removed; the Chat keeps its own message list, so polling still asks
        /// only for messages newer than the last one it saw.
        /// </summary>
        public void Clear()
        {
            foreach (var messageViewController in Messages)
            {
                Destroy(messageViewController.gameObject);
            }
            Messages.Clear();
        }
    }
}
