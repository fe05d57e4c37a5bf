/*
 * Request carrying a game name, a user id and an integer score.
 */
namespace Evolution.Webservice.RestModels
{
    public class UpdateScoreGetRequest
    {
        public string Game;
        public int UserId;
        public int Score;
    }
}
