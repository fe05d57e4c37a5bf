/*
 * Manages multiplayer sessions whose payload is T: it keeps a dictionary of sessions by id and one
 * active session. Events report challenges, changed and refreshed sessions, finished session ids,
 * and switches of the active session. StartRefreshing and StopRefreshing start and stop
 * refreshing. RefreshNow or DoRefresh trigger it on demand, and the Refresh coroutine can drive
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evolution.Web;
using Evolution.Webservice.Enums;

namespace Evolution.Multiplayer
{
    public interface IGameSessionManager<T> where T : IStateConverter
    {
        Dictionary<int, GameSession<T>> GameSessions { get; }
        GameSession<T> GameSession { set; get; }

        event Action<GameSession<T>> ChallengeReceived;
        event Action<Dictionary<int, GameSession<T>>> SessionsChanged;
        event Action<Dictionary<int, GameSession<T>>> SessionsRefreshed;
        event Action<List<int>> SessionsOver;
        event Action<GameSession<T>, GameSession<T>> ActiveSessionChanged;

        GameSession<T> GetGameSession(int id);
        void StartRefreshing();
        void StopRefreshing();
        void RefreshNow();
        void RespondToRequest(int sessionId, bool acceptChallenge, Action callback = null);
        void ChallengeUser(int playerId, Action<ChallengeUserResponseCode> callback = null);
        void ChallengeRandomUser(Action<ChallengeUserResponseCode> callback = null) ;
        void ForfeitMatch(int sessionId, Action callback = null);
        void RemoveSessions(IEnumerable<GameSession<T>> sessions);
        /// <summary>
        /// Default arguments come from the type the call is compiled against. So calls through this
        /// interface get "de" even if an implementation declares another default.
        /// </summary>
        void GetSessionUpdate(int sessionId, string language = "de",  Action<GameSession<T>> callback = null);
        IEnumerator Refresh();
        void DoRefresh(Action<bool> callbackAction = null);
        void Synchronize(Action<bool> callBack = null);
        void Initialize();
        void Clear();

        /// <summary>
        /// These expose lower-level steps: caching one session, taking in server responses,
        /// checking for challenges and finished sessions, and stamping the last sync.
        /// </summary>
        void CacheSession(GameSession<T> s);
        void OnGameSessionsReceived(List<GameSessionResponse<T>> gameSessionResponses);
        void CheckForIncomingChallenges();
        void CheckForFinishedSessions();
        void UpdateLastSyncTimestamp();
    }
}
