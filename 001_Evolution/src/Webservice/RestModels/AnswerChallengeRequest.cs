/*
 * Request for answering a challenge; Language defaults to "en" unless set.
 */
namespace Evolution.Webservice.RestModels
{
    public class AnswerChallengeRequest
    {
        public int UserId;
        public int SessionId;
        public bool Reply;
        public string Language = "en";
    }
}
