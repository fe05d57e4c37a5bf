using System;
using UnityEngine;

namespace Evolution.UI.Popup
{
    /// <summary>
    /// A popup view that PopupManager shows, hides and parents; Kill raises Closed, then onKilled, then destroys it.
    /// </summary>
    public interface IPopup
    {
        event Action Closed;
        void Show();
        void Hide();
        void Kill(Action onKilled = null);
        void SetParent(Transform parent);
        Transform transform { get; }
    }
}
