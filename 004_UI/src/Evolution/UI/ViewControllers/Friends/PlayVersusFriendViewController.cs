/*
 * Lists the player's friends, filters them by name and starts a challenge when one is clicked.
 * Awake shows an activity indicator and asks the friend manager for friends; the callback removes
 * the indicator and builds one list element per user, kept in a dictionary from user to element.
 * Find hides elements whose names fail the query, and Close shows them all again. Removing a
 * friend destroys its element and drops it from the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Evolution;
using Evolution.Common;
using Evolution.EVODebug;
using Evolution.Interfaces;
using Evolution.Social;
using Evolution.UI.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Evolution.UI.ViewControllers.Friends
{
    public class PlayVersusFriendViewController : MonoBehaviour
    {
        #region members

        /// <summary>
        /// Each user maps to its list element; adding a user equal to one already present makes Add
        /// throw ArgumentException.
        /// </summary>
        private readonly Dictionary<User, GameObject> _userFriends = new Dictionary<User, GameObject>();

        private GameObject _activityIndicator;
        private IFriendManager _friendManager;
        private IPopup _loadingPopup;

        private ILocalization _localization;

        public InstantiatePrefab ActivityIndicator;

        public GameObject Buttons;

        public GameObject FriendElementPrefab;

        public InputField Input;

        public Transform ListTransform;

        /// <summary>
        /// Copied from Input every frame in Update, so the parameterless Find uses the field's
        /// current text.
        /// </summary>
        [HideInInspector] public string Query;

        /// <summary>
        /// True after an empty friend list or a search with no match.
        /// </summary>
        public bool NoResultsFound = false;

        #endregion

        #region functions

        private void Awake()
        {
            _friendManager = ServiceLocator<ServiceContainer>.Instance.GetService<IFriendManager>();
            _localization = ServiceLocator<ServiceContainer>.Instance.GetService<ILocalization>();

            // Without a friend manager the view disables itself and sends no request.
            if (_friendManager == null)
            {
                IHDebug.Logger.Info("Unable to find FriendManager. Was it initialized correctly?");
                gameObject.SetActive(false);
            }
            else
            {
                // Instantiate Activity Indicator
                ShowActivityIndicator(_localization.GetText("LookingForFriends"));
                // The indicator exists before the request, so even a callback that returns at once
                // finds it to destroy.
                _friendManager.GetFriends(OnFriendsFound);
            }
        }

        private void OnEnable()
        {
        }

        private void Update()
        {
            Query = Input.text;
        }

        #endregion

        private void OnFriendsFound(User[] users)
        {
            Destroy(_activityIndicator);
            // A null or empty result leaves the list empty and only sets the flag.
            if (users == null || users.Length == 0)
            {
                NoResultsFound = true;
            }
            else
            {
                foreach (var user in users)
                {
                    _userFriends.Add(user, InstantiateFriendElement(user));
                }
            }
        }

        private GameObject InstantiateFriendElement(User user)
        {
            var element = Instantiate(FriendElementPrefab);
            element.transform.SetParent(ListTransform, false);
            element.transform.SetAsLastSibling();

            var button = element.GetComponent<FriendListButtonController>();
            button.Model = user;
            // The lambda captures user, so each element challenges its own user's id.
            button.Clicked += () =>
            {
                OnUserElementClicked(user.UserId);
            };
            button.FriendRemoved += OnFriendRemoved;
            return element;
        }

        private void OnFriendRemoved(User user)
        {
            // A user not in the list is ignored.
            if (!_userFriends.ContainsKey(user)) return;
            Destroy(_userFriends[user]);
            _userFriends.Remove(user);
        }

        private void OnUserElementClicked(int userId)
        {
            // The command is looked up by name on every click and receives the user's id.
            ServiceLocator<ServiceContainer>.Instance.GetService<ICommand>("ChallengeUserCommand").Invoke(userId);
        }

        public void Find(string text)
        {
            NoResultsFound = false;
            Query = text;

            var resultsFound = false;

            foreach (var kve in _userFriends)
            {
                // A name matches if it starts with the query ignoring case, or fits the query as a
                // case-sensitive pattern; an empty query matches all, and "An%a" matches "Anna"
                // through IsLike.
                var isResult = kve.Key.Name.ToUpper().StartsWith(Query.ToUpper()) || IsLike(kve.Key.Name, Query);

                ShowUser(kve.Key, isResult);
                if (!resultsFound & isResult) resultsFound = true;
            }

            // Any visible match clears the flag; a query matching nobody hides every element and
            // sets it.
            NoResultsFound = !resultsFound;
        }

        public void Find()
        {
            Find(Query);
        }

        private bool ShowUser(User user, bool show)
        {
            if (_userFriends.ContainsKey(user))
            {
                _userFriends[user].SetActive(show);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches the whole of toSearch against a LIKE-style pattern: regex special characters in
        /// toFind are escaped, then _ stands for one character and % for any run. For example
        /// "J_n%" becomes \AJ.n.*\z, which matches "Jonas" and "Jan" but not "Jo".
        /// </summary>
        public bool IsLike(string toSearch, string toFind)
        {
            return
                new Regex(@"\A" +
                          new Regex(@"\.|\$|\^|\{|\[|\(|\||\)|\*|\+|\?|\\").Replace(toFind, ch => @"\" + ch)
                              .Replace('_', '.').Replace("%", @".*") + @"\z", RegexOptions.Singleline).IsMatch(toSearch);
        }

        public void ShowActivityIndicator(string text)
        {
            // Both arguments are true: any previous indicator copy is destroyed first, and the new
            // one is parented under the InstantiatePrefab object.
            _activityIndicator = ActivityIndicator.Execute(true, true);
            ActivityIndicatorViewController controller;
            if (_activityIndicator.TryGetComponent(out controller))
            {
                controller.Text = text;
            }
        }

        /// <summary>
        /// Resets the search: every element visible, an empty query, no-results flag cleared and
        /// the Buttons object active.
        /// </summary>
        public void Close()
        {
            foreach (var element in _userFriends) ShowUser(element.Key, true);
            Query = "";
            NoResultsFound = false;
            Buttons.SetActive(true);
        }
    }
}
