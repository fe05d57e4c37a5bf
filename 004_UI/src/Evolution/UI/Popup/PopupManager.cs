/*
 * Shows one popup at a time and holds the others in a priority queue. Only the current request's
 * popup has OnCurrentPopupClosed subscribed to Closed; when it fires, the next request is dequeued
 * and shown. A new request of strictly higher priority hides the current one and sends it back to
 * the queue; any other new request waits there hidden. Clear kills every popup, shown or queued,
 * and resets the state.
 */
using Evolution.Common;
using UnityEngine;

namespace Evolution.UI.Popup
{
    public class PopupManager : MonoSingleton<PopupManager>
    {
        private readonly PriorityQueue<PopupRequest> _popupRequests = new PriorityQueue<PopupRequest>();
        private PopupRequest _current;

        public IPopup Current
        {
            get { return _current == null ? null : _current.Popup; }
        }

        public void AddPopup(PopupRequest popupRequest, Transform customTarget = null, bool flip = false)
        {
            // Parenting happens before the priority check, so a queued popup already sits in the
            // hierarchy, hidden.
            if (customTarget == null) popupRequest.Popup.SetParent(transform);
            else
            {
                popupRequest.Popup.SetParent(customTarget);
                popupRequest.Popup.transform.SetAsLastSibling();
            }

            // flip rotates the popup 180 degrees about its z axis.
            if (flip) popupRequest.Popup.transform.Rotate(Vector3.forward, 180);

            if (_current != null)
            {
                // Only a strictly higher priority takes over; an equal one waits.
                if (popupRequest.Priority > _current.Priority)
                {
                    _current.Popup.Hide();
                    // Unhooking keeps a later close of the parked popup from advancing the queue
                    // while it is not current.
                    _current.Popup.Closed -= OnCurrentPopupClosed;
                    _popupRequests.Enqueue(_current, InsertMode.After);
                    _current = popupRequest;
                    _current.Popup.Show();
                    _current.Popup.Closed += OnCurrentPopupClosed;
                }
                else
                {
                    _popupRequests.Enqueue(popupRequest, InsertMode.Before);
                    popupRequest.Popup.Hide();
                }
            }
            else
            {
                _current = popupRequest;
                _current.Popup.Show();
                _current.Popup.Closed += OnCurrentPopupClosed;
            }
        }

        private void ShowNextPopup()
        {
            _current = _popupRequests.Dequeue();

            var popup = _current.Popup;
            // A request whose popup is gone (null, or killed while it waited in the queue) is dropped
            // and the next one is shown.
            if (popup as UnityEngine.Object == null)
            {
                // This recursion skips dead requests until a live popup is shown or the queue runs
                // empty.
                OnCurrentPopupClosed();
            }
            else
            {
                popup.Show();
                popup.Closed += OnCurrentPopupClosed;
            }
        }

        /// <summary>
        /// Expects a current request; with _current null the first line throws.
        /// </summary>
        public void OnCurrentPopupClosed()
        {
            _current.Popup.Closed -= OnCurrentPopupClosed;
            _current = null;
            // With an empty queue nothing is shown and Current reads null.
            if (_popupRequests.Count != 0) ShowNextPopup();
        }

        public void Clear()
        {
            // Queued popups carry no Closed subscription, and the current one is unhooked before
            // Kill, so none of these closes re-enters the queue logic.
            foreach (var request in _popupRequests)
                request.Popup.Kill();

            if (_current != null && _current.Popup != null)
            {
                _current.Popup.Closed -= OnCurrentPopupClosed;
                _current.Popup.Kill();
            }
            _current = null;

            _popupRequests.Clear();
        }

        /// <summary>
        /// Expects a current request; it is queued with InsertMode.Before and the next request is
        /// shown in its place.
        /// </summary>
        public void PushCurrentToQueueAndShowNext()
        {
            _popupRequests.Enqueue(_current, InsertMode.Before);
            _current.Popup.Closed -= OnCurrentPopupClosed;
            _current.Popup.Hide();
            ShowNextPopup();
        }
    }
}
