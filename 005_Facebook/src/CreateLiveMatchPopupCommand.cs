using Evolution.UI.Popup;

/// <summary>
/// Shows the live match popup at high priority.
/// </summary>
public class CreateLiveMatchPopupCommand : Evolution.UI.ViewControllers.ICommand
{
    private IPopup _popup;

    public void Invoke(object args = null)
    {
        PopupRequest.Send(PopupPriority.High, PopupFactory.Instance.CreateLiveMatchPopup(OnUserCancelled));
    }

    private void OnUserCancelled(PopupElements elements)
    {
    }

    /// <summary>
    /// _popup is never assigned in this class, so this call relies on it having been set elsewhere.
    /// </summary>
    public void OnUserCancelled()
    {
        _popup.Kill();
    }
}
