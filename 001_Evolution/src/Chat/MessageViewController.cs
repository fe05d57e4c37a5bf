/*
 * Fills one chat bubble from a ChatMessage. Init writes the text, the sender name and the local
 * time, then picks colors and layout by IsMine. It moves the Empty spacer and places the sender
 * indicator.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Evolution.Chat;

namespace Evolution.Chat
{
    public class MessageViewController : MonoBehaviour
    {
        public Text Text;
        public Text User;
        public Text Time;
        public GameObject Empty;
        public Image SenderIndicator;
        public Image MessageBackground;
        public Color UserMessageColor;
        public Color FriendMessageColor;

        public string DateTimeFormat = "HH:mm";

        public void Init(ChatMessage message)
        {
            Text.text = message.Message;
            User.text = message.Username;
            // The conversion uses the device's local zone, so a timestamp of 0 on a UTC+1 device
            // reads 01:00 with the default "HH:mm".
            Time.text = UnixTimeStampToDateTime(message.Timestamp).ToString(DateTimeFormat);
            if(message.IsMine)
            {
                MessageBackground.color = UserMessageColor;
                SenderIndicator.color = UserMessageColor;
                // Sibling order decides which side the spacer takes: first for own messages, last
                // for a friend's.
                Empty.transform.SetAsFirstSibling();
                AlignSenderIndicator(true);
            }
            else
            {
                MessageBackground.color = FriendMessageColor;
                SenderIndicator.color = FriendMessageColor;
                Empty.transform.SetAsLastSibling();
                AlignSenderIndicator(false);
            }
        }

        private DateTime UnixTimeStampToDateTime(int unixTimeStamp)
        {
            // Unix timestamp is seconds past epoch
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            dt = dt.AddSeconds(unixTimeStamp).ToLocalTime();
            return dt;
        }

        private void AlignSenderIndicator(bool isMine)
        {
            RectTransform senderRectTransform = SenderIndicator.GetComponent<RectTransform>();
            if (isMine)
            {
                // With anchor and pivot at the top-right corner and a zero offset, the indicator
                // is pinned there. An x scale of -1 mirrors it about that pivot, so it extends
                // outward to the right.
                senderRectTransform.anchorMin = new Vector2(1f, 1f);
                senderRectTransform.anchorMax = new Vector2(1f, 1f);
                senderRectTransform.pivot = new Vector2(1f, 1f);
                senderRectTransform.localScale = new Vector3(-1f, 1f, 1f);
                senderRectTransform.anchoredPosition = Vector2.zero;
            }
            else
            {
                // A top-right pivot on a top-left anchor puts the indicator just outside the
                // bubble's left edge.
                senderRectTransform.anchorMin = new Vector2(0f, 1f);
                senderRectTransform.anchorMax = new Vector2(0f, 1f);
                senderRectTransform.pivot = new Vector2(1f, 1f);
                senderRectTransform.anchoredPosition = Vector2.zero;
                // Resetting the scale undoes the mirroring if this view was earlier set up as an
                // own message.
                senderRectTransform.localScale = Vector3.one;
            }
        }
    }
}
