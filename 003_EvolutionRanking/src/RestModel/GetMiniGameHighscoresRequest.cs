/*
 * Request body for the minigame high-score list, holding only the game name.
 */
using System;

namespace Evolution.Ranking.RestModel
{
    [System.Serializable]
    public class GetMiniGameHighscoresRequest
    {
        public string Game;

        public GetMiniGameHighscoresRequest(string game)
        {
            Game = game;
        }
    }
}
