/*
 * Outcomes of challenging a user. The last four names are aliases, so 6001 reads as both
 * OpponentNotFound and PlayerWithPendingMatch.
 */
namespace Evolution.Webservice.Enums
{
    public enum ChallengeUserResponseCode
    {
        Failed = -1,
        OK = 0,
        SessionAlreadyRunning = 6000,
        OpponentNotFound = 6001,
        ConnectionError = Failed,
        RequestSuccessful = OK,
        ExistentMatchSessionToStartBetweenPlayers = SessionAlreadyRunning,
        PlayerWithPendingMatch = OpponentNotFound
    }
}
