/// <summary>
/// Indicates the status of a game session.
/// </summary>

namespace Evolution.Multiplayer
{
    /// <summary>
    /// Client-side enum; IStateConverter.GetStatus combines it with turn and give-up flags into a
    /// SessionStatus.
    /// </summary>
    public enum GameSessionStatus
    {
        PendingAgreement,
        Running,
        Rejected,
        Ended,
        TimedOut,
    }
}
