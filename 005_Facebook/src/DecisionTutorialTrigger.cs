/*
 * Turns a tutorial popup into a yes/no branch: OptionA fires PositiveResponse only and skips the
 * base Exit, while any other answer fires NegativeResponse, then marks the tutorial seen and
 * exits.
 */
using Evolution.UI.Popup;
using UnityEngine;
using UnityEngine.Events;

public class DecisionTutorialTrigger : PopupTutorialTrigger
{
    public UnityEvent PositiveResponse;
    public UnityEvent NegativeResponse;

    protected override void OnPopupResponseReceived(PopupElements response)
    {
        SetAsSeen();

        if (response == PopupElements.OptionA)
        {
            if (PositiveResponse != null)
                PositiveResponse.Invoke();
        }
        else
        {
            if (NegativeResponse != null)
                NegativeResponse.Invoke();

            base.OnPopupResponseReceived(response);
        }
    }
}
