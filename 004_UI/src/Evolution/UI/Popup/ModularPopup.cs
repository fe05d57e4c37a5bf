using System;
using System.Collections.Generic;
using Evolution.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Evolution.UI.Popup
{
    public class ModularPopup : MonoBehaviour, IPopup
    {
        private Action<PopupElements> _callback;
        private bool _recievedClick;

        public string Description;
        public string No = "No";
        public bool ShowDescription = true;
        public bool ShowNoButton = true;
        public bool ShowTitle = true;
        public bool ShowYesButton = true;

        public string Title;
        public string Yes;

        /// <summary>
        /// Text keys outside Title, Description, Yes and No throw. The flags, not the dictionary,
        /// decide which parts are shown.
        /// </summary>
        public void Init(Dictionary<PopupElements, string> text, PopupElements popupElements, Action<PopupElements> callback)
        {
            foreach (var kve in text)
            {
                switch (kve.Key)
                {
                    case PopupElements.Title:
                        Title = kve.Value;
                        break;
                    case PopupElements.Description:
                        Description = kve.Value;
                        break;
                    case PopupElements.Yes:
                        Yes = kve.Value;
                        break;
                    case PopupElements.No:
                        No = kve.Value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            _callback = callback;

            ShowTitle = EnumX.HasFlag(popupElements, PopupElements.Title);
            ShowDescription = EnumX.HasFlag(popupElements, PopupElements.Description);
            ShowYesButton = EnumX.HasFlag(popupElements, PopupElements.Yes);
            ShowNoButton = EnumX.HasFlag(popupElements, PopupElements.No);
        }

        public void OnOk()
        {
            // Blocks a second answer while the close transition is still running.
            if (_recievedClick) return;
            _recievedClick = true;
            Kill(() => { if (_callback != null) _callback(PopupElements.Yes); });
        }

        public void OnNo()
        {
            if (_recievedClick) return;
            _recievedClick = true;
            Kill(() => { if (_callback != null) _callback(PopupElements.No); });
        }

        public event Action Closed;

        public void Show()
        {
            gameObject.SetActive(true);

            var transition = gameObject.GetInterface<ITransition>();
            if (transition != null)
            {
                transition.OpenPanel(() => { }, Transition.Custom, 1f);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Kill(Action onKilled = null)
        {
            var transition = gameObject.GetInterface<ITransition>();
            if (transition != null)
            {
                // The object is destroyed only after the close transition ends, and only after
                // Closed and the callback have run.
                transition.ClosePanel(true, () =>
                {
                    if (Closed != null)
                    {
                        Closed();
                    }
                    if (onKilled != null)
                    {
                        onKilled();
                    }
                    if (gameObject != null) Destroy(gameObject);
                }, Transition.Custom, 1f);
            }
            else
            {
                if (Closed != null) Closed();
                if (onKilled != null) onKilled();
                if (gameObject != null) Destroy(gameObject);
            }
        }

        public void SetParent(Transform parent)
        {
            transform.SetParent(parent, false);
        }

        Transform IPopup.transform
        {
            get { return transform; }
        }
    }
}
