using Evolution.Interfaces;
using Evolution.UI.Popup;
using UnityEngine;
using Evolution.Common;
using Evolution.UI;

public class OpenCustomPopup : MonoBehaviour,
    IClickable
{
    public GameObject Popup;
    public PopupPriority Priority = PopupPriority.Normal;

    public void OnClick()
    {
        // A new instance is made on every click. It is destroyed again if nothing on it implements
        // IPopup.
        var instance = GameObject.Instantiate(Popup);

        // User's can attach any gameobject they want to the popup
        // funneled through this class, but they must implement the IPopup interface
        var popup = instance.GetInterface<IPopup>();
        if (popup == null)
        {
            Debug.LogError("Gameobject does not have a component which implements IPopup! Destroying gameobject...");
            Destroy(instance);
        }
        else
            PopupRequest.Send(Priority, popup, false);
    }
}
