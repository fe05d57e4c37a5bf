/*
 * Request carrying one question id, which only the constructor assigns.
 */
namespace Evolution.Webservice.RestModels
{
    public class ReportQuestionErrorRequest
	{
        public int QuestionId{get;private set;}

        public ReportQuestionErrorRequest(int questionId)
        {
            QuestionId = questionId;
        }
	}
}
