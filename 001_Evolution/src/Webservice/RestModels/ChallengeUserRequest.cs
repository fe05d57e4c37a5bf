/*
 * Request naming the challenger and the opponent, both as strings.
 */
namespace Evolution.Webservice.RestModels
{
    public class ChallengeUserRequest
    {
        public string ChallengerId;
        public string OpponentId;
    }
}
