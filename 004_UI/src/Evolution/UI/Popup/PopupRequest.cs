/*
 * Pairs a popup with an integer priority and registers itself with the PopupManager singleton
 * inside its constructor, so creating a request through Send is what shows or queues the popup.
 * The overloads differ only in the arguments passed on to AddPopup.
 */
using Evolution.Common;
using UnityEngine;

namespace Evolution.UI.Popup
{
    public class PopupRequest : IPriorityItem
    {
        public int Priority { get; private set; }

        public IPopup Popup { get; private set; }

        protected PopupRequest(PopupPriority priority, IPopup popup)
        {
            // The enum value becomes the priority compared in PopupManager; a larger number wins.
            Priority = (int) priority;
            Popup = popup;
            PopupManager.Instance.AddPopup(this);
        }

        protected PopupRequest(PopupPriority priority, IPopup popup, Transform customTarget)
        {
            Priority = (int) priority;
            Popup = popup;
            PopupManager.Instance.AddPopup(this, customTarget);
        }

        protected PopupRequest(PopupPriority priority, IPopup popup, bool flip = false)
        {
            Priority = (int) priority;
            Popup = popup;
            PopupManager.Instance.AddPopup(this, null, flip);
        }


        /// <summary>
        /// A call with only priority and popup binds to this overload, since the other needs a
        /// Transform.
        /// </summary>
        public static PopupRequest Send(PopupPriority priority, IPopup popup, bool flip = false)
        {
            return new PopupRequest(priority, popup, flip);
        }

        /// <summary>
        ///     This function does the same as what it's container. The difference is to be able to use
        ///     custom transformation.
        /// </summary>
        public static PopupRequest Send(PopupPriority priority, IPopup popup, Transform customTarget)
        {
            // AddPopup parents the popup under customTarget and makes it the last sibling, so it
            // draws above that target's other children.
            return new PopupRequest(priority, popup, customTarget);
        }
    }
}
