/*
 * Keeps an in-memory map of game sessions by id. The first Synchronize fills the map from the
 * repository; later results come from the server. Synchronize refuses overlapping runs, fetches
 * all sessions through the service and merges them in OnGameSessionsReceived, which adds new
 * sessions, updates matching ones and drops those the server no longer lists. It then raises the
 * change and refresh events, fires ChallengeReceived for incoming challenges, collects sessions
 * that ended since the last sync time for SessionsOver, and stores a new sync timestamp.
 * Challenge, reply, forfeit and single-session calls go through the service and, on success,
 * refresh or patch the map.
 */
using UnityEngine;
using Evolution.Interfaces;
using System.Collections;
using Evolution.Webservice;
using System.Linq;
using System;
using Evolution.Common;
using Evolution.Webservice.Enums;
using System.Collections.Generic;

namespace Evolution.Multiplayer
{
    public class GameSessionManager<T> : IGameSessionManager<T> where T : IStateConverter
    {
        /// <summary>
        /// Initialize and Clear assign a new dictionary, so a reference obtained from GameSessions
        /// earlier keeps pointing at the old one.
        /// </summary>
        private Dictionary<int, GameSession<T>> _gameSessions = new Dictionary<int, GameSession<T>>();
        public Dictionary<int, GameSession<T>> GameSessions { get { return _gameSessions; } }
        private GameSession<T> _gameSession;

        public GameSession<T> GameSession
        {
            get
            {
                return _gameSession;
            }
            set
            {
                // Fires when there is no current session or the new value is not Equals to it;
                // with no current session, even assigning null raises the event with (null, null).
                bool triggerChange = _gameSession == null || (_gameSession != null && !_gameSession.Equals(value));
                if (triggerChange)
                {
                    // The previous session is captured before the overwrite so handlers receive
                    // both the old and the new value.
                    GameSession<T> oldSession = _gameSession;
                    _gameSession = value;
                    Debug.Log("<color=yellow>Session changed</color>");
                    if (_activeSessionChanged != null)
                        _activeSessionChanged(oldSession, value);
                }
                _gameSession = value;
            }
        }

        private const string LastSyncTimePlayerPref = "LastSyncTime";
        /// <summary>
        /// -1 marks the time as not yet loaded; CheckForFinishedSessions then reads it from
        /// PlayerPrefs or sets it to the current server time.
        /// </summary>
        private int _lastSyncTime = -1;

        /// <summary>
        /// Ids of sessions found finished since the last sync, handed to SessionsOver and emptied
        /// after each sync.
        /// </summary>
        private readonly List<int> _sessionsJustFinished = new List<int>();

        #region Services
        private readonly ISessionService<T> _service;
        private readonly IRepository<GameSession<T>> _repo;
        private readonly IWebserviceManager _webservice;
        private readonly IPlayerPrefs _playerPrefs;

        public GameSessionManager(ISessionService<T> service, IRepository<GameSession<T>> repo, IWebserviceManager webservice, IPlayerPrefs playerPrefs)
        {
            _service = service;
            _repo = repo;
            _webservice = webservice;
            _playerPrefs = playerPrefs;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Set after the first Synchronize loads stored sessions, so the repository is read only
        /// once per manager.
        /// </summary>
        private bool _initialized = false;
        #endregion

        private System.Action<GameSession<T>> _challengeReceived;
        public event System.Action<GameSession<T>> ChallengeReceived { add{_challengeReceived += value;} remove{_challengeReceived -= value;}}
        private System.Action<Dictionary<int, GameSession<T>>> _sessionsChanged;
        public event System.Action<Dictionary<int, GameSession<T>>> SessionsChanged { add { _sessionsChanged += value; } remove { _sessionsChanged -= value; } }
        private System.Action<Dictionary<int, GameSession<T>>> _sessionListRefreshed;
        public event System.Action<Dictionary<int, GameSession<T>>> SessionsRefreshed { add { _sessionListRefreshed += value; } remove { _sessionListRefreshed -= value; } }
        private System.Action<List<int>> _sessionOver;
        public event System.Action<List<int>> SessionsOver { add { _sessionOver += value; } remove { _sessionOver -= value; } }
        private System.Action<GameSession<T>, GameSession<T>> _activeSessionChanged;
        public event System.Action<GameSession<T>, GameSession<T>> ActiveSessionChanged { add { _activeSessionChanged += value; }  remove { _activeSessionChanged -= value; } }

        /// <summary>
        /// Handlers receive the same list instance that is cleared right afterwards, so a handler
        /// that keeps it sees it empty. The list is cleared even without subscribers, so ids do not
        /// pile up.
        /// </summary>
        private void TriggerFinishedSessionsEvent()
        {
            if (_sessionOver != null)
                _sessionOver(_sessionsJustFinished);

            _sessionsJustFinished.Clear();
        }

        /// <summary>
        /// Dictionary indexer; an unknown id throws KeyNotFoundException, so callers check
        /// ContainsKey first.
        /// </summary>
        public GameSession<T> GetGameSession(int id)
        {
            return _gameSessions[id];
        }

        private Task _refreshTask;


        /// <summary>
        /// Creates the refresh task only when none exists, so repeated calls do not start a second
        /// one.
        /// </summary>
        public void StartRefreshing()
        {
            if(_refreshTask == null)
            {
                _refreshTask = new Task(Refresh(), true);
            }
        }

        /// <summary>
        /// When the task is running it is killed and the field cleared, so StartRefreshing can
        /// create a new one.
        /// </summary>
        public void StopRefreshing()
        {
            if(_refreshTask != null)
            {
                if (_refreshTask.IsRunning)
                {
                    _refreshTask.Kill();
                    _refreshTask = null;
                }
            }
        }

        /// <summary>
        /// Same as DoRefresh without a callback; it does nothing if a sync is already running.
        /// </summary>
        public void RefreshNow()
        {
            DoRefresh();
        }

        /// <summary>
        /// The local lookup only checks that the session is known. The server's reply adds or
        /// replaces the entry under the id it returns. The callback runs before the map is updated
        /// and also when the reply is null, so it signals completion, not success.
        /// </summary>
        public void RespondToRequest(int sessionId, bool acceptChallenge, System.Action callback = null)
        {
            GameSession<T> session;
            if (!_gameSessions.TryGetValue(sessionId, out session))
            {
                Debug.LogError("SESSIONMANAGER: unable to find session with the specified id!");
                return;
            }
            this._service.ReplyChallenge(sessionId, acceptChallenge, (gamesession) =>
            {
                if (callback != null)
                    callback();

                if (gamesession == null)
                    return;

                if (!_gameSessions.ContainsKey(gamesession.Id))
                {
                    _gameSessions.Add(gamesession.Id, gamesession);
                }
                else
                {
                    _gameSessions[gamesession.Id] = gamesession; 
                }
                if (_sessionsChanged != null)
                    _sessionsChanged(_gameSessions);
            });
        }

        public void ChallengeUser(int playerId, System.Action<ChallengeUserResponseCode> callback = null)
        {
            // RefreshNow only starts an asynchronous sync, so the callback can run before the new
            // session appears in the map.
            _service.ChallengeUser(playerId, (code) =>
            {
                if (code == ChallengeUserResponseCode.OK)
                    RefreshNow();
                if(callback!= null)
                    callback(code);
            });
        }

        public void ChallengeRandomUser(System.Action<ChallengeUserResponseCode> callback = null)
        {
            _service.ChallengeAnyUser((code) =>
            {
                if (code == ChallengeUserResponseCode.OK) // refresh only when challenge succeeded
                {
                    RefreshNow();
                }

                if (callback != null) callback(code);
            });
        }

        /// <summary>
        /// The local map is left as is; the forfeited session changes only on the next sync.
        /// </summary>
        public void ForfeitMatch(int sessionId, System.Action callback = null)
        {
            _service.ForfeitSession(sessionId, callback);
        }

        /// <summary>
        /// Ids not in the map are skipped. SessionsChanged fires even when nothing was removed, and
        /// the repository copy is not touched.
        /// </summary>
        public void RemoveSessions(IEnumerable<GameSession<T>> sessions)
        {
            foreach (var session in sessions)
            {
                if (!_gameSessions.ContainsKey(session.Id))
                    continue;
                _gameSessions.Remove(session.Id);
            }
            if (_sessionsChanged != null)
                _sessionsChanged(_gameSessions);
        }

        /// <summary>
        /// The callback receives null when the id is unknown or a sync is already running.
        /// Otherwise it receives a new session built from the server's reply for that id.
        /// </summary>
        public void GetSessionUpdate(int sessionId, string language = "de", System.Action<GameSession<T>> callback = null)
        {
            if (!_gameSessions.ContainsKey(sessionId))
            {
                Debug.Log("Could not find session with id: " + sessionId);
                if (callback != null)
                    callback(null);
                return;
            }

            // A session flagged by CacheSession triggers a full sync first, so the map is
            // refreshed from the server before the single fetch.
            if (GetGameSession(sessionId).NeedsSynchronization)
            {
                Debug.Log("Session " + sessionId + " needs synchronizing");
                Synchronize((synchronized) =>
                {
                    if (!synchronized)
                    {
                        Debug.Log("Already synchronizing...");
                        if (callback != null)
                        {
                            callback(null);
                        }
                    }
                    else
                    {
                        Debug.Log("Finished synchronizing... now getting updated session");
                        _service.GetGameSessionUpdate(sessionId, language, (response) =>
                        {
                            GameSession<T> session = new GameSession<T>(response);
                            // The cached entry is replaced only when the new session is not Equals
                            // to it, so an equal one keeps the cached instance; a session the sync
                            // dropped stays dropped.
                            if (_gameSessions.ContainsKey(sessionId) && !GetGameSession(sessionId).Equals(session))
                            {
                                _gameSessions[sessionId] = session;
                            }
                            if(callback != null)
                                callback(session);
                        });
                    }
                });

            }
            else
            {
                Debug.Log("No synchronization needed...getting session");
                _service.GetGameSessionUpdate(sessionId, language, (response) =>
                {
                    GameSession<T> session = new GameSession<T>(response);
                    if (_gameSessions.ContainsKey(sessionId) && !GetGameSession(sessionId).Equals(session))
                    {
                        _gameSessions[sessionId] = session;
                    }

                    if (callback != null)
                        callback(session);
                });
            }
        }

        public IEnumerator Refresh()
        {
            yield return null;
        }

        public void DoRefresh(System.Action<bool> callbackAction = null)
        {
            Synchronize(callbackAction);
        }

        private bool _isSynchronizing = false;

        /// <summary>
        /// The callback gets false when another sync is running or the fetch fails, and true after
        /// the merge. The flag is set before the asynchronous call so overlapping calls are
        /// refused, and it is reset on both outcomes.
        /// </summary>
        public void Synchronize(System.Action<bool> callBack = null)
        {
            if (_isSynchronizing)
            {
                if(callBack != null)
                    callBack(false);
            }
            else
            {
                _isSynchronizing = true;

                Evolution.EVODebug.IHDebug.Logger.Info("synchronizing sessions");

                // Stored sessions are loaded before the first server fetch, so the merge compares
                // server data against the cached sessions.
                if (!_initialized)
                {
                    Initialize();
                    _initialized = true;
                }

                Evolution.EVODebug.IHDebug.Logger.Info("fetching all gamesessions from the server..");
                _service.GetAllGameSessions((responses) =>
                {
                    // The service reports a non-OK reply or an exception as null; the flag is
                    // reset so the next call can run.
                    if (responses == null)
                    {
                        _isSynchronizing = false;
                        if (callBack != null)
                        {
                            callBack(false);
                        }
                        return;
                    }

                        Evolution.EVODebug.IHDebug.Logger.Info(string.Format("recieved {0} gamesessions.", responses.Count()));
                        // Copied into a List because OnGameSessionsReceived uses List.Exists.
                        List<GameSessionResponse<T>> sessions = new List<GameSessionResponse<T>>();
                        sessions.AddRange(responses);
                        OnGameSessionsReceived(sessions);
                    
                    // The callback runs before the flag is cleared, so a Synchronize call made
                    // from inside the callback gets false.
                    if (callBack != null)
                    {
                        callBack(true);
                    }
                    _isSynchronizing = false;
                    // Finished sessions are checked against the previous sync time before
                    // UpdateLastSyncTimestamp moves it forward; in the opposite order, sessions
                    // that just ended would be missed.
                    CheckForFinishedSessions();
                    TriggerFinishedSessionsEvent();
                    UpdateLastSyncTimestamp();
                });

            }
        }

        /// <summary>
        /// The map is replaced only when the repository returns items; an empty repository leaves
        /// the current map. Two stored sessions with the same Id would make Add throw.
        /// </summary>
        public void Initialize()
        {
            Evolution.EVODebug.IHDebug.Logger.Info("fetching stored sessions...");

            List<GameSession<T>> storedSessions = _repo.GetAll().ToList();
            Evolution.EVODebug.IHDebug.Logger.Info("found sessions: " + storedSessions.Count);
            if (storedSessions.Count > 0)
            {
                _gameSessions = new Dictionary<int, GameSession<T>>();
                foreach (var storedSession in storedSessions)
                {
                    Evolution.EVODebug.IHDebug.Logger.Info("adding stored session to gamesessions: " + storedSessions.Count);
                    _gameSessions.Add(storedSession.Id, storedSession);
                }
            }
        }

        /// <summary>
        /// Empties both the repository and the map without raising any event.
        /// </summary>
        public void Clear()
        {
            _repo.Clear();
            _gameSessions = new Dictionary<int, GameSession<T>>();
        }

        /// <summary>
        /// Flags the passed session itself, then stores it under its Id, overwriting any earlier
        /// copy.
        /// </summary>
        public void CacheSession(GameSession<T> s)
        {
            Debug.Log("Chacing session: " + s);
            s.NeedsSynchronization = true;
            _repo.Store(s.Id, s);
        }

        /// <summary>
        /// Example: with map {1, 2} and responses {2, 3}, 3 is added, 2 is updated when Equals
        /// holds, and 1 is removed, so SessionsChanged fires. SessionsRefreshed fires on every
        /// call.
        /// </summary>
        public void OnGameSessionsReceived(List<GameSessionResponse<T>> gameSessionResponses)
        {
            bool triggerEvent = false;
            foreach (var response in gameSessionResponses)
            {

                var session = new GameSession<T>(response);
                if (!_gameSessions.ContainsKey(response.SessionId))
                {
                    _gameSessions.Add(response.SessionId, session);
                    triggerEvent = true;
                }
                else
                {
                    if (session.Equals(_gameSessions[session.Id]))
                    {
                        _gameSessions[session.Id].Update(session);
                        triggerEvent = true;
                    }
                }
                
            }
            // Keys are collected first and removed after the loop, because removing from the
            // dictionary while enumerating it would throw.
            List<int> keysToRemove = new List<int>();
            foreach (var gameSession in _gameSessions)
            {
                // List.Exists scans every response for each cached session.
                if (!gameSessionResponses.Exists(item => item.SessionId == gameSession.Key))
                {
                    triggerEvent = true;
                    keysToRemove.Add(gameSession.Key);
                }
            }

            foreach (var key in keysToRemove)
            {
                _gameSessions.Remove(key);
            }
            
            if (triggerEvent)
            {
                if (_sessionsChanged != null)
                    _sessionsChanged(_gameSessions);
            }
            if (_sessionListRefreshed != null)
                _sessionListRefreshed(_gameSessions);

            CheckForIncomingChallenges();
        }

        /// <summary>
        /// Runs on every sync, so a challenge still waiting for agreement fires ChallengeReceived
        /// again each time.
        /// </summary>
        public void CheckForIncomingChallenges()
        {
            Debug.Log("Checking for incoming challenges");
            foreach (var gameSession in _gameSessions)
            {
                Debug.Log(gameSession);
                if (gameSession.Value.Status == SessionStatus.WaitingForAgreement && !gameSession.Value.UserInitiatedChallenge)
                {
                    Debug.Log("Sessino is New");
                    if (_challengeReceived != null)
                    {
                        Debug.Log("Firing event");
                        _challengeReceived(gameSession.Value);
                    }
                }
            }
        }

        public void CheckForFinishedSessions()
        {
            var all = GameSessions.Values;

            // If no stored time exists or it fails to parse, the current server time is stored. On
            // that first run, a session counts as finished only if its LastResponseTime is later
            // than now.
            if(_lastSyncTime == -1)
            {
                if (PlayerPrefs.HasKey(LastSyncTimePlayerPref))
                {
                    try
                    {
                        _lastSyncTime = int.Parse(PlayerPrefs.GetString(LastSyncTimePlayerPref));
                    }
                    catch (Exception)
                    {
                        UpdateLastSyncTimestamp();
                    }
                }
                else
                {
                    UpdateLastSyncTimestamp();
                }
            }

            foreach (var session in all)
            {
                // Example: with _lastSyncTime 1000, a Won session with LastResponseTime 1200 is
                // added and one with 900 is not; the Contains check keeps each id once.
                if (session.LastResponseTime > _lastSyncTime && ((session.Status == SessionStatus.Draw || session.Status == SessionStatus.Won) || session.Status == SessionStatus.Lost))
                {
                    if (!_sessionsJustFinished.Contains(session.Id))
                    _sessionsJustFinished.Add(session.Id);
                }
            }
        }

        /// <summary>
        /// Takes the time from the webservice's GetNormalizedTime and persists it as a string
        /// through the injected prefs.
        /// </summary>
        public void UpdateLastSyncTimestamp()
        {
            this._lastSyncTime = _webservice.GetNormalizedTime();
            this._playerPrefs.Set("PLAYERPREFS", LastSyncTimePlayerPref, _lastSyncTime.ToString());
        }

    }
}
