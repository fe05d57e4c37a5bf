/*
 * Drives one user row in a friend list. It shows the user's name and offers either an add or a
 * remove button, depending on whether the friend manager already counts the user as a friend.
 * AddFriend and RemoveFriend each open a localized yes/no popup. On Yes they call the friend
 * manager, and in its callback they swap the two buttons; removal also raises FriendRemoved.
 * OnClick raises Clicked for subscribers such as FindPlayerViewController. Localization is fetched
 * in Awake, so the popups need Awake to have run first.
 */
using Evolution.Common;
using Evolution.Interfaces;
using Evolution.Social;
using Evolution.UI.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Evolution.UI.ViewControllers.Friends
{
    public class FriendListButtonController : MonoBehaviour, IViewModel<User>, IClickable
    {
        /// <summary>
        /// Backing delegates for the two events; they are null while nobody is subscribed, which is
        /// why each raise is checked first.
        /// </summary>
        private System.Action _clicked;

        private System.Action<User> _friendRemoved;
        private ILocalization _localization;
        private User _model;

        public GameObject AddButtonGameObject;

        public bool IsFriend;

        public Text NameLabel;
        public GameObject RemoveButtonGameObject;

        public User Model
        {
            get { return _model; }
            set
            {
                _model = value;

                NameLabel.text = value.Name;
                // Friend status is queried from the friend manager each time a model is assigned.
                IsFriend = ServiceContainer.Instance.GetService<IFriendManager>().IsFriend(value);

                // Either button may be left unassigned in the Inspector, so each is null-checked
                // before it is toggled.
                if (AddButtonGameObject != null) AddButtonGameObject.SetActive(!IsFriend);

                if (RemoveButtonGameObject != null) RemoveButtonGameObject.SetActive(IsFriend);
            }
        }

        public event System.Action<User> FriendRemoved
        {
            add { _friendRemoved += value; }
            remove { _friendRemoved -= value; }
        }

        public event System.Action Clicked
        {
            add { _clicked += value; }
            remove { _clicked -= value; }
        }

        public void AddFriend()
        {
            // The description is a localized format string that takes the user's name as its
            // argument.
            var popupContainer = new System.Collections.Generic.Dictionary<PopupElements, string>
            {
                {PopupElements.Title, _localization.GetText("AddFriendTitle")},
                {PopupElements.Description, string.Format(_localization.GetText("AddFriendDesc"), _model.Name)},
                {PopupElements.Yes, _localization.GetText("Yes")},
                {PopupElements.No, _localization.GetText("No")}
            };

            var popup = PopupFactory.Instance.Create(popupContainer, PopupElements.YesAndNoWithTitleAndDesc,
                response =>
                {
                    switch (response)
                    {
                        case PopupElements.Yes:
                            // The buttons change inside the friend manager's callback, not at the
                            // moment Yes is pressed.
                            ServiceContainer.Instance.GetService<IFriendManager>().AddFriend(_model, () =>
                            {
                                EVODebug.IHDebug.Logger.Info("Added Friend");
                                if (AddButtonGameObject != null) AddButtonGameObject.SetActive(false);

                                if (RemoveButtonGameObject != null) RemoveButtonGameObject.SetActive(true);
                            });
                            break;
                        case PopupElements.No:
                            break;
                    }
                });

            PopupRequest.Send(PopupPriority.Normal, popup);
        }


        public void RemoveFriend()
        {
            var popupContainer = new System.Collections.Generic.Dictionary<PopupElements, string>
            {
                {PopupElements.Title, _localization.GetText("RemoveFriendTitle")},
                {PopupElements.Description, string.Format(_localization.GetText("RemoveFriendDesc"), _model.Name)},
                {PopupElements.Yes, _localization.GetText("Yes")},
                {PopupElements.No, _localization.GetText("No")}
            };

            var popup = PopupFactory.Instance.Create(popupContainer, PopupElements.YesAndNoWithTitleAndDesc,
                response =>
                {
                    switch (response)
                    {
                        case PopupElements.Yes:
                            ServiceContainer.Instance.GetService<IFriendManager>().RemoveFriend(_model, () =>
                            {
                                EVODebug.IHDebug.Logger.Info("Removed Friend");
                                if (AddButtonGameObject != null) AddButtonGameObject.SetActive(true);
                                if (RemoveButtonGameObject != null) RemoveButtonGameObject.SetActive(false);
                                // Subscribers receive the removed user after the buttons have
                                // switched back to the add state.
                                if (_friendRemoved != null) _friendRemoved(_model);
                            });
                            break;
                        case PopupElements.No:
                            break;
                    }
                });

            PopupRequest.Send(PopupPriority.Normal, popup);
        }

        private void Awake()
        {
            _localization = ServiceContainer.Instance.GetService<ILocalization>();
        }

        /// <summary>
        /// IClickable entry point; it forwards the click to every subscriber of Clicked.
        /// </summary>
        public void OnClick()
        {
            if (_clicked != null) _clicked();
        }
    }
}
