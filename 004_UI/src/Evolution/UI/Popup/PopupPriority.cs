namespace Evolution.UI.Popup
{
    /// <summary>
    /// A larger value takes over the popup on screen.
    /// </summary>
    public enum PopupPriority
    {
        Low,
        Normal,
        Medium,
        High,
        Network,
        Requires,
        Critical
    }
}
