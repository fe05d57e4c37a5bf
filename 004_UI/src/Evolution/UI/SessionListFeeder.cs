/*
 * Splits the session manager's sessions across three list controllers and keeps them current. It
 * feeds them once on construction when a manager is found, again on every SessionsChanged or
 * SessionsRefreshed event, and whenever OnViewDidAppear is called. Dispose detaches both handlers.
 */
using System;
using System.Collections.Generic;
using Evolution.Multiplayer;
using Evolution.Webservice.Enums;

namespace Evolution.UI
{
    public class SessionListFeeder<T> : IDisposable where T: IStateConverter
    {
        private IGameSessionManager<T> _sessionManager;

        #region Session lists

        private readonly SessionListViewController<T> _finishedSessions;

        private SessionListViewController<T> _runningSessions;

        private readonly SessionListViewController<T> WaitingForAgreement;

        #endregion

        public SessionListFeeder(
            SessionListViewController<T> runningSessions,
            SessionListViewController<T> waitingForAgreement,
            SessionListViewController<T> finishedSessions)
        {
            _finishedSessions = finishedSessions;
            _runningSessions = runningSessions;
            WaitingForAgreement = waitingForAgreement;
            _sessionManager = Singleton<ServiceContainer>.Instance.GetService<IGameSessionManager<T>>();
            // Without a manager nothing is fed or subscribed, and Dispose then has nothing to
            // detach.
            if (_sessionManager == null)
            {
                return;
            }
            OnSessionsChanged(_sessionManager.GameSessions);
            _sessionManager.SessionsChanged += OnSessionsChanged;
            _sessionManager.SessionsRefreshed += OnSessionsChanged;
        }

        public void OnViewDidAppear()
        {
            OnSessionsChanged(_sessionManager.GameSessions);
        }

        /// <summary>
        /// Any of the three controllers may be null and is then skipped; sessions matching no
        /// filter, such as challenges the user did not start that await a reply, appear in no list.
        /// </summary>
        private void OnSessionsChanged(Dictionary<int, GameSession<T>> gamesessions)
        {
            var list = new List<GameSession<T>>(gamesessions.Values);
            if (WaitingForAgreement != null)
            {
                // Holds challenges the user started that still await a reply, plus rejected ones.
                WaitingForAgreement.Model = list.FindAll(
                    item => (item.Status == SessionStatus.WaitingForChallengeReply && item.UserInitiatedChallenge) || item.Status == SessionStatus.Rejected);
            }
            if (_runningSessions != null)
            {
                _runningSessions.Model = list.FindAll(
                    item => item.Status == SessionStatus.WaitingForOpponentTurn || item.Status == SessionStatus.WaitingForUserTurn);
            }

            if (_finishedSessions != null)
            {
                // Membership here follows the session's IsOver flag rather than a list of
                // statuses.
                _finishedSessions.Model = list.FindAll(
                    item => item.IsOver);
            }
        }

        /// <summary>
        /// Call this when the views go away, so the manager's events no longer reference this
        /// feeder.
        /// </summary>
        public void Dispose()
        {
            if (_sessionManager != null)
            {
                _sessionManager.SessionsChanged -= OnSessionsChanged;
                _sessionManager.SessionsRefreshed -= OnSessionsChanged;
            }
        }
    }
}
