/*
 * Challenge reply model; the ids are ints and LastResponseTime is kept as a string.
 */
namespace Evolution.Webservice.RestModels
{
    class ChallengeUserResponse
    {
        public int Id;
        public string Status;
        public string LastResponseTime;
        public int ChallengerId;
        public int OpponentId;
        public int NextPlayersTurn;
    }
}
