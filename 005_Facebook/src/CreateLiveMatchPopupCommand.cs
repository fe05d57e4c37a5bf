/*
 * Queues a high-priority live-match popup and keeps it, so a later parameterless OnUserCancelled
 * call can kill it.
 */
using Evolution.UI.Popup;

public class CreateLiveMatchPopupCommand : Evolution.UI.ViewControllers.ICommand
{
    private IPopup _popup;

    public void Invoke(object args = null)
    {
        PopupRequest.Send(PopupPriority.High, _popup = PopupFactory.Instance.CreateLiveMatchPopup(OnUserCancelled));
    }

    private void OnUserCancelled(PopupElements elements)
    {
    }

    /// <summary>
    /// Closes the popup the last Invoke showed.
    /// </summary>
    public void OnUserCancelled()
    {
        // Invoke must have run first, or _popup is still null here.
        _popup.Kill();
    }
}
