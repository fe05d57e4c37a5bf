/*
 * A yes/no popup that reports its answer through the callback given to Init, and only after it has
 * closed. The first click sets a latch, so later clicks do nothing. Kill runs the object's
 * ITransition close when there is one and raises Closed and then the callback when that finishes;
 * without a transition it raises both at once and destroys the object.
 */
using System;
using Evolution.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Evolution.UI.Popup
{
    public class LiveMatchPoup : MonoBehaviour, IPopup
    {
        private Action<PopupElements> _callback;

        private bool _receivedClick;


        public void Init(Action<PopupElements> callback)
        {
            _callback = callback;
        }

        public void OnOk()
        {
            // OnOk and OnNo share this latch, so only the first of them counts.
            if (_receivedClick) return;
            _receivedClick = true;
            Kill(() => { if (_callback != null) _callback(PopupElements.Yes); });
        }

        public void OnNo()
        {
            if (_receivedClick) return;
            _receivedClick = true;
            Kill(() => { if (_callback != null) _callback(PopupElements.No); });
        }

        public event Action Closed;

        public void Show()
        {
            gameObject.SetActive(true);

            var transition = gameObject.GetInterface<ITransition>();
            if (transition != null)
            {
                // Opening needs nothing done on completion, hence the empty action.
                transition.OpenPanel(() => { }, Transition.AlphaFadeIn, 1f);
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
                // Unlike the branch below and ModularPopup, this completion does not call Destroy
                // itself.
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
                }, Transition.Custom, 1f);
            }
            else
            {
                // Closed fires before onKilled, so PopupManager, which listens to Closed, moves on
                // to the next popup before the answer callback runs.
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
