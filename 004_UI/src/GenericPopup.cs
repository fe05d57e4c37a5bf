/*
 * A popup component that shows itself and closes itself, playing an ITransition animation when its
 * GameObject has one. Show activates the object and opens the panel. Kill runs the close
 * transition if there is one, then raises Closed, then calls the caller's onKilled, and then
 * destroys the object. Dismiss is Kill with no callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Evolution;
using Evolution.Common;
using Evolution.UI;
using Evolution.UI.Popup;


public class GenericPopup : MonoBehaviour,
    Evolution.UI.Popup.IPopup
{
    // We use this event so user's can listen for close events
    // If you used Destroy directly you wouldn't be able to subscribe to `Closed`
    private Action _closed;

    public event Action Closed
    {
        add { _closed += value; }
        remove { _closed -= value; }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        var transition = gameObject.GetInterface<ITransition>();
        if (transition != null)
            transition.OpenPanel(() => { }, Evolution.UI.Transition.Custom, 1f);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Kill(Action onKilled = null)
    {
        var t = gameObject.GetInterface<ITransition>();
        if (t != null)
        {
            t.ClosePanel(true, () =>
            {
                if (_closed != null)
                    _closed();

                if (onKilled != null)
                    onKilled();

                // Closed and onKilled both fire before Destroy, so listeners still see a live
                // object. Unity's null check skips Destroy if the object was already destroyed
                // while the transition ran.
                if (gameObject != null) Destroy(gameObject);
            }, Evolution.UI.Transition.Custom, 1f);
        }
        else
        {
            if (_closed != null) _closed();
            if (onKilled != null) onKilled();
            if (gameObject != null) Destroy(gameObject);
        }
    }

    public void Dismiss()
    {
        Kill();
    }

    public void SetParent(Transform parent)
    {
        transform.SetParent(parent, false);
    }

    /// <summary>
    /// The interface property is implemented explicitly and returns this component's own transform.
    /// </summary>
    Transform Evolution.UI.Popup.IPopup.transform
    {
        get { return transform; }
    }
}
