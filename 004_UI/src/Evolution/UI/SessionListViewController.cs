/*
 * Keeps one instantiated button per session under a given transform, in step with the session list
 * assigned as Model. Each assignment sorts the list newest first, updates or creates a button for
 * each session id, and destroys buttons whose ids are gone from the previous list. It then
 * reorders the children to match the sorted order.
 */
using System.Collections.Generic;
using Evolution;
using Evolution.EVODebug;
using Evolution.Interfaces;
using Evolution.Multiplayer;
using UnityEngine;

namespace Evolution.UI
{
    public class SessionListViewController<T> : IViewModel<List<GameSession<T>>> where T: IStateConverter
    {
        /// <summary>
        /// Maps each session id to its button; after each assignment the keys mirror the ids in
        /// _sortedList.
        /// </summary>
        private readonly Dictionary<int, SessionListButton<T>> _sessionToGameObject =
            new Dictionary<int, SessionListButton<T>>();

        private IGameSessionManager<T> _sessionManager;

        /// <summary>
        /// True when the last assigned list had at least one session.
        /// </summary>
        public bool ShowContent = true;

        private List<GameSession<T>> _sortedList = new List<GameSession<T>>();
        private GameObject SessionButtonPrefab;

        private Transform transform;

        public SessionListViewController(Transform transform, GameObject sessionButtonPrefab)
        {
            SessionButtonPrefab = sessionButtonPrefab;
            this.transform = transform;
            _sessionManager = Singleton<ServiceContainer>.Instance.GetService<IGameSessionManager<T>>();
            if (_sessionManager == null)
            {
                IHDebug.Logger.Error("Unable to get SessionManager. Did you forget to initialize it?");
            }
        }

        #region IViewModel<List<IGameSession>>

        public List<GameSession<T>> Model
        {
            set
            {
                // Sorts the caller's list in place and keeps that same list object as _sortedList.
                value.Sort(new SessionListSorter<T>());
                // Runs before the assignment below because the previous list is needed to find the
                // ids to remove.
                PopulateView(value, _sortedList);
                _sortedList = value;
                ShowContent = _sortedList.Count > 0;
            }
            get { return _sortedList; }
        }

        #endregion

        /// <summary>
        /// For example, with old ids {3, 5} and new ids {5, 7}, button 5 gets the new session, 7 is
        /// created and 3 is destroyed. A duplicate id in newSessions makes the newIds Add throw
        /// ArgumentException.
        /// </summary>
        private void PopulateView(ICollection<GameSession<T>> newSessions,
            IEnumerable<GameSession<T>> oldSessions)
        {
            foreach (var session in newSessions)
            {
                if (_sessionToGameObject.ContainsKey(session.Id))
                    _sessionToGameObject[session.Id].Model = session;
                else _sessionToGameObject.Add(session.Id, CreateSessionListItem(session));
            }

            var newIds = new Dictionary<int, GameSession<T>>();
            foreach (var newSession in newSessions)
            {
                newIds.Add(newSession.Id, newSession);
            }

            var toDelete = new List<int>();
            foreach (var session in oldSessions)
            {
                if (!newIds.ContainsKey(session.Id))
                    toDelete.Add(session.Id);
            }

            foreach (var key in toDelete)
            {
                var button = _sessionToGameObject[key];
                // Destroy only takes effect at the end of the frame, but the id leaves the
                // dictionary at once.
                Object.Destroy(button.gameObject);
                _sessionToGameObject.Remove(key);
            }

            // Setting sibling index i in newest-first order puts the newest session's button first
            // among the children.
            SortGameObjects(new List<GameSession<T>>(newSessions));
        }


        /// <summary>
        /// Instantiates the prefab, assigns the session, and parents it with worldPositionStays
        /// false so it keeps its local layout; a prefab without SessionListButton is logged and
        /// yields null.
        /// </summary>
        private SessionListButton<T> CreateSessionListItem(GameSession<T> session)
        {
            var button = Object.Instantiate(SessionButtonPrefab);
            var buttonListController = button.GetComponent<SessionListButton<T>>();
            if (buttonListController == null)
            {
                IHDebug.Logger.Error("Unable to get SessionListButton from gameobject");
                return null;
            }
            buttonListController.Model = session;
            buttonListController.transform.SetParent(transform, false);
            return buttonListController;
        }

        private void SortGameObjects(IList<GameSession<T>> list)
        {
            for (var i = 0; i < list.Count; i++)
            {
                _sessionToGameObject[list[i].Id].transform.SetSiblingIndex(i);
            }
        }

        /// <summary>
        /// Logs the old and new id sequences, comma-separated, to the Unity console.
        /// </summary>
        private void DebugList(IEnumerable<GameSession<T>> newSessions, IEnumerable<GameSession<T>> oldSessions)
        {
            var oldText = "";
            foreach (var session in oldSessions)
            {
                oldText += session.Id + ", ";
            }

            var newText = "";
            foreach (var session in newSessions)
            {
                newText += session.Id + ", ";
            }

            UnityEngine.Debug.Log("Old: " + oldText);
            UnityEngine.Debug.Log("New: " + newText);
        }
    }
}
