namespace Evolution.Webservice.Enums
{
    public enum SessionStatus
    {
        /// <summary>
        /// Unknown is 0, so it is also the value of an unset field.
        /// </summary>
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
    }
}
