/*
 * Lets the player search for other players by name and lists the matches as clickable user
 * elements. Update copies the input field's text into Query every frame. Find sends Query to the
 * friend manager and shows a localized loading indicator. OnUsersFound removes that indicator and
 * either fills the list or sets NoPlayersFound. Clicking a listed user runs the command registered
 * under "OnUserElementClickedCommand" with that user's id. _isFindingPlayers stops a second search
 * from starting while one is still pending.
 */
using System.Collections.Generic;
using Evolution.Common;
using Evolution.Interfaces;
using Evolution.Social;
using Evolution.UI.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Evolution.UI.ViewControllers.Friends
{
    public class FindPlayerViewController : MonoBehaviour
    {
        private GameObject _activityIndicator;
        private bool _isFindingPlayers;
        private ILocalization _localization;
        private IFriendManager _socialService;

        public InstantiatePrefab ActivityIndicator;
        public GameObject Buttons;

        public InputField Input;

        [HideInInspector] public bool NoPlayersFound;


        [HideInInspector] public string Query;

        public GameObject UserElementPrefab;

        public Transform VerticalLayoutGroupTransform;

        //View Centric Methods

        // Use this for initialization
        private void Awake()
        {
            _localization = ServiceContainer.Instance.GetService<ILocalization>();
            _socialService = ServiceContainer.Instance.GetService<IFriendManager>();

            if (_socialService == null)
            {
                EVODebug.IHDebug.Logger.Info(
                    "Could not get FriendManager from GameServices! Was it initialized correctly?");
                // Removes the whole game object, not only this component, when no friend manager
                // is available.
                Destroy(gameObject);
            }
        }

        private void OnEnable()
        {
        }

        private void Update()
        {
            Query = Input.text;
        }

        public void Find()
        {
            // Returns early on an empty query or while a search is pending, so results of two
            // searches are not mixed in one list.
            if (string.IsNullOrEmpty(Query) || _isFindingPlayers) return;

            ClearList();
            _socialService.FindFriends(Query, OnUsersFound);
            _isFindingPlayers = true;
            NoPlayersFound = false;

            ShowLoadingIndicator(_localization.GetText("LookingForPlayer"));
        }

        public void Close()
        {
            ClearList();
            Query = "";
            NoPlayersFound = false;
            Buttons.SetActive(true);
        }

        //Logic
        private void OnUsersFound(User[] foundUsers)
        {
            if (_activityIndicator != null) Destroy(_activityIndicator);

            // Clearing the flag here reopens Find for the next query.
            _isFindingPlayers = false;

            PopulateList(foundUsers);
        }

        private void PopulateList(ICollection<User> users)
        {
            // Both null and an empty array count as no match; the list was already cleared in
            // Find, so it stays empty.
            if (users == null || users.Count == 0)
            {
                NoPlayersFound = true;
            }
            else
            {
                foreach (var user in users) InstantiateUserElement(user);
            }
        }

        private void ClearList()
        {
            VerticalLayoutGroupTransform.DestroyChildren();
        }

        private void InstantiateUserElement(User user)
        {
            var item = Instantiate(UserElementPrefab);
            item.transform.SetParent(VerticalLayoutGroupTransform, false);
            item.transform.SetAsLastSibling();

            var controller = item.GetComponent<FriendListButtonController>();

            controller.Model = user;

            // The lambda captures this user, so each element reports its own id when clicked.
            controller.Clicked += () => OnUserElementClicked(user.UserId);
        }

        private void OnUserElementClicked(int userId)
        {
            ServiceContainer.Instance.GetService<ICommand>("OnUserElementClickedCommand").Invoke(userId);
        }

        private void ShowLoadingIndicator(string text)
        {
            // The returned object is kept in _activityIndicator so OnUsersFound can destroy it.
            _activityIndicator = ActivityIndicator.Execute(true, true);
            ActivityIndicatorViewController viewController;

            if (_activityIndicator.TryGetComponent(out viewController))
            {
                viewController.Text = text;
            }
        }
    }
}
