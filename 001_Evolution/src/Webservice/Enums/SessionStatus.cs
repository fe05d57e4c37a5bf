/*
 * Session states as the client sees them, numbered 0 to 14, followed by aliases and a separate 20
 * to 25 block for an invitation and errors.
 */
namespace Evolution.Webservice.Enums
{
    public enum SessionStatus
    {
        Unknown = 0,
        Timeout = 1,
        Rejected = 2,
        WaitingForAgreement = 3,
        WaitingForOpponentsTurn = 4,
        UsersTurn = 5,
        UserGaveUp = 6,
        OpponentGaveUp = 7,
        Won = 8,
        Lost = 9,
        Draw = 10,
        Active = 11,
        Rematch = 12,
        CreatorWon = 13,
        JoinerWon = 14,
        /// <summary>
        /// Aliases share numbers, so the value alone cannot tell them apart. For example, 4 is
        /// WaitingForOpponentsTurn, WaitingForOpponentTurn and Synchronized, and Enum.ToString may
        /// return any of them.
        /// </summary>
        UnKnown = Unknown,
        TimeOut = Timeout,
        WaitingForChallengeReply = WaitingForAgreement,
        WaitingForOpponentTurn = WaitingForOpponentsTurn,
        WaitingForUserTurn = UsersTurn,
        Drawn = Draw,
        UserWon = Won,
        UserLost = Lost,
        SessionOpen = WaitingForAgreement,
        Synchronized = WaitingForOpponentsTurn,
        Desynchronised = UsersTurn,
        NotFound = Unknown,
        Invitation = 20,
        ErrorNotConnected = 21,
        ErrorSessionExists = 22,
        ErrorUnknownClient = 23,
        ErrorTokenExpired = 24,
        ErrorProtocoll = 25,
    }
}
