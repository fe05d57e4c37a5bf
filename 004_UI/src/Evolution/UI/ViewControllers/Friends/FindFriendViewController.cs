/*
 * Searches for users by the text in a search field and shows each match as a friend cell under
 * ListTransform. FindFriends shows the activity indicator and passes the search text to the friend
 * manager. In the callback it either reveals the no-results text or assigns the results to Model,
 * whose setter rebuilds the list. The friend manager is fetched in Awake, so FindFriends depends
 * on Awake having found it.
 */
using System.Collections.Generic;
using System.Linq;
using Evolution.EVODebug;
using Evolution.Interfaces;
using Evolution.Social;
using UnityEngine;
using UnityEngine.UI;

namespace Evolution.UI.ViewControllers.Friends
{
    public class FindFriendViewController : MonoBehaviour, IViewModel<List<User>>
    {
        private List<User> _friendList;
        private IFriendManager _friendManager;
        public GameObject ActivityIndicator;

        public GameObject FriendCellPrefab;

        public Transform ListTransform;

        public GameObject NoFriendsFoundText;

        public InputField SearchField;

        public List<User> Model
        {
            get { return _friendList; }
            set
            {
                // Storing the value and redrawing happen together, so the shown cells match
                // whatever was last assigned here.
                _friendList = value;
                PopulateView(value);
            }
        }

        private FriendListButtonController CreateFriendListItem(User user)
        {
            var item = Instantiate(FriendCellPrefab);
            var listItem = item.GetComponent<FriendListButtonController>();

            if (listItem == null)
            {
                IHDebug.Logger.Error("Unable to get SessionListButtonBase from gameobject");
                return null;
            }

            listItem.Model = user;
            listItem.transform.SetParent(ListTransform, false);

            return listItem;
        }

        private void PopulateView(List<User> value)
        {
            //Delete all children
            var childCount = ListTransform.childCount;
            // Every existing cell is removed before the new ones are added, so repeated searches
            // don't stack their results.
            for (var i = childCount - 1; i >= 0; i--) Destroy(ListTransform.GetChild(i).gameObject);

            foreach (var friend in value) CreateFriendListItem(friend);
        }

        private void Awake()
        {
            _friendManager = ServiceContainer.Instance.GetService<IFriendManager>();

            if (_friendManager == null)
            {
                IHDebug.Logger.Error("Unable to get the Friend manager. Did you forget to initialize it?");
                Destroy(this);
            }
        }

        public void FindFriends()
        {
            ActivityIndicator.SetActive(true);
            _friendManager.FindFriends(SearchField.text, users =>
            {
                // A null result counts as no match: the previous list stays in place and only the
                // no-results text is shown.
                if (users == null)
                {
                    NoFriendsFoundText.SetActive(true);
                }
                else
                {
                    NoFriendsFoundText.SetActive(false);
                    Model = users.ToList();
                }

                ActivityIndicator.SetActive(false);
            });
        }
    }
}
