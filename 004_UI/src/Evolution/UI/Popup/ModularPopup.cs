/*
 * A popup whose title, description and two buttons are filled from a dictionary keyed by
 * PopupElements and shown or hidden by a flags value. Init maps each key to a part and remembers
 * which key filled each button, so the callback later reports that key. The first button click
 * sets a latch, and Kill closes through the object's ITransition if it has one, raising Closed,
 * then the answer callback, then destroying the object; without a transition the same three steps
 * run at once.
 */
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
        private bool _receivedClick;
        /// <summary>
        /// The keys reported for a Yes or No click; they start as Yes and No, and Init replaces
        /// each with the key that filled that button.
        /// </summary>
        private PopupElements _yesElement = PopupElements.Yes;
        private PopupElements _noElement = PopupElements.No;

        public string Description;
        /// <summary>
        /// Text and visibility for each part; Init overwrites them, and this class only stores
        /// them.
        /// </summary>
        public string No = "No";
        public bool ShowDescription = true;
        public bool ShowNoButton = true;
        public bool ShowTitle = true;
        public bool ShowYesButton = true;

        public string Title;
        public string Yes;

        /// <summary>
        /// Header is a title, Body and Message are descriptions; the button keys fill the Yes or the No
        /// button, which then answers with that key. Other keys throw. The flags, not the dictionary,
        /// decide which parts are shown.
        /// </summary>
        public void Init(Dictionary<PopupElements, string> text, PopupElements popupElements, Action<PopupElements> callback)
        {
            // Entries in the same group overwrite each other, so with both Body and Message the
            // description keeps whichever the dictionary yields last.
            foreach (var kve in text)
            {
                switch (kve.Key)
                {
                    case PopupElements.Title:
                    case PopupElements.Header:
                        Title = kve.Value;
                        break;
                    case PopupElements.Description:
                    case PopupElements.Body:
                    case PopupElements.Message:
                        Description = kve.Value;
                        break;
                    // RightButton is the No button beside a LeftButton, else the Yes button (beside a CloseButton).
                    case PopupElements.RightButton when !text.ContainsKey(PopupElements.LeftButton):
                    case PopupElements.Yes:
                    case PopupElements.OkButton:
                    case PopupElements.OkButtonText:
                    case PopupElements.LeftButton:
                    case PopupElements.ButtonOne:
                    case PopupElements.PrimaryButton:
                    case PopupElements.OptionA:
                        Yes = kve.Value;
                        _yesElement = kve.Key;
                        break;
                    case PopupElements.No:
                    case PopupElements.CancelButton:
                    case PopupElements.CloseButton:
                    // RightButton arrives here only when LeftButton is also in the dictionary;
                    // otherwise the guarded case above has already taken it.
                    case PopupElements.RightButton:
                    case PopupElements.ButtonTwo:
                    case PopupElements.SecondaryButton:
                    case PopupElements.OptionB:
                        No = kve.Value;
                        _noElement = kve.Key;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            _callback = callback;

            // A part shows if any of its flags is set; for example popupElements holding only
            // Header still sets ShowTitle.
            ShowTitle = (popupElements & (PopupElements.Title | PopupElements.Header)) != 0;
            ShowDescription = (popupElements & (PopupElements.Description | PopupElements.Body | PopupElements.Message)) != 0;
            // Each button is tested against the key that filled it, so text given under OkButton
            // shows the Yes button only if OkButton is also in popupElements; without button text
            // the plain Yes and No flags decide.
            ShowYesButton = EnumX.HasFlag(popupElements, _yesElement);
            ShowNoButton = EnumX.HasFlag(popupElements, _noElement);
        }

        public void OnOk()
        {
            if (_receivedClick) return;
            _receivedClick = true;
            // The callback gets the filling key, for example OkButton or CancelButton, not always
            // Yes or No.
            Kill(() => { if (_callback != null) _callback(_yesElement); });
        }

        public void OnNo()
        {
            if (_receivedClick) return;
            _receivedClick = true;
            Kill(() => { if (_callback != null) _callback(_noElement); });
        }

        public event Action Closed;

        public void Show()
        {
            gameObject.SetActive(true);

            var transition = gameObject.GetInterface<ITransition>();
            if (transition != null)
            {
                // Opens with the Custom transition, where LiveMatchPoup uses AlphaFadeIn.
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
                // Closed runs before onKilled, so a manager listening to Closed advances before
                // the answer callback runs; the object is destroyed last.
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

        /// <summary>
        /// Passing false keeps the popup's local layout under the new parent.
        /// </summary>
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
