/*
 * Server calls for multiplayer sessions, all answered through callbacks. They cover challenging a
 * chosen or any opponent, fetching one or all sessions, and replying to a challenge. They also
 * push single or batched updates, forfeit, report a question error, and find nearby players or a
 * live match.
 */
using Evolution.Webservice.Enums;
using Evolution.Webservice.RestModels;

namespace Evolution.Multiplayer
{
    public interface ISessionService<T> where T : IStateConverter
    {
        void ChallengeAnyUser(System.Action<ChallengeUserResponseCode> callback = null);
        void ChallengeUser(int opponentId, System.Action<ChallengeUserResponseCode> callback = null);
        void GetGameSessionUpdate(int sessionId, string language = "de",System.Action<GameSessionResponse<T>> callback = null);
        void GetAllGameSessions(System.Action<GameSessionResponse<T>[]> callback = null);
        void FindPlayersInVicinity(string zipcode, float radius, int maxUsers, System.Action<GetPlayersInVicinityResponse> callback);
        void ReplyChallenge(int gameSessionId, bool reply, System.Action<GameSession<T>> callback);
        void UpdateSession(GameSession<T> session, System.Action<bool> callback);
        void BatchUpdateSessions(GameSession<T>[] sessions, System.Action<bool> callback);
        void ForfeitSession(int sessionId, System.Action callback = null);
        void ReportError(int questionId, System.Action callback = null);
        /// <summary>
        /// The callback type is nested in GameSessionService&lt;T&gt;, so this interface depends on
        /// that class.
        /// </summary>
        void FindLiveMatch(System.Action<GameSessionService<T>.FindLiveMatchResponse> callBack);
    }
}
