/*
 * Fills its own transform with ranking rows for the world, the player's state or the player's
 * city, chosen by RankType when the object wakes. World lists are requested directly. State and
 * city lists need the signed-in user's zipcode; without one, a popup offers to run the command
 * registered as "OnShowNoPostCodePopupYesClicked". Each request shows a loading popup, which
 * OnRankingListReceived kills before replacing the children with rows sorted by rank. State and
 * City store the region names the responses report.
 */
using System;
using System.Collections.Generic;
using Evolution.Common;
using Evolution.EVODebug;
using Evolution.Interfaces;
using Evolution.Ranking;
using Evolution.Social;
using Evolution.UI.Popup;
using Evolution.Webservice;
using Evolution.Webservice.Interfaces;
using Evolution.Webservice.RestModels;
using UnityEngine;

namespace Evolution.UI.ViewControllers.Ranking
{
    public class RankingListPopulator : MonoBehaviour
    {
        private IPopup _loadingPopup;
        private ILocalization _localization;
        private IRankingService _rankingService;

        [HideInInspector] public string City;
        /// <summary>
        /// Number of entries asked for in each ranking request.
        /// </summary>
        public int Count = 50;
        public GameObject RankingListElement;

        /// <summary>
        /// Read only in Awake, so changing it later has no effect on the list shown.
        /// </summary>
        public RankingType RankType = RankingType.World;

        [HideInInspector] public string State;

        private void Awake()
        {
            _localization = ServiceContainer.Instance.GetService<ILocalization>();
            _rankingService = WebserviceLocator.Instance.GetService<IRankingService>();
            var userAuthorization = WebserviceLocator.Instance.GetService<IUserAuthorization>();

            switch (RankType)
            {
                case RankingType.World:
                    _loadingPopup = PopupFactory.Instance.CreateLoadingPopup(_localization.GetText("PleaseWait"));
                    PopupRequest.Send(PopupPriority.Normal, _loadingPopup);
                    // The world list goes straight to OnRankingListReceived; state and city
                    // responses are unwrapped first.
                    _rankingService.GetWorldRankingList(Count, OnRankingListReceived);
                    break;
                case RankingType.State:
                    Debug.Log("Zipcode : " + userAuthorization.Zipcode);
                    // A null or empty zipcode skips the request, and no loading popup is created.
                    if (string.IsNullOrEmpty(userAuthorization.Zipcode))
                        ShowNoPostCodePopup();
                    else
                    {
                        _loadingPopup = PopupFactory.Instance.CreateLoadingPopup(_localization.GetText("PleaseWait"));
                        PopupRequest.Send(PopupPriority.Normal, _loadingPopup);
                        _rankingService.GetStateRankingList(Count, userAuthorization.Zipcode, response =>
                        {
                            State = response.FederalState;
                            OnRankingListReceived(response.Users);
                        });
                    }

                    break;
                case RankingType.City:
                    if (string.IsNullOrEmpty(userAuthorization.Zipcode))
                        ShowNoPostCodePopup();
                    else
                    {
                        _loadingPopup = PopupFactory.Instance.CreateLoadingPopup(_localization.GetText("PleaseWait"));
                        PopupRequest.Send(PopupPriority.Normal, _loadingPopup);
                        _rankingService.GetCityRankingList(Count, userAuthorization.Zipcode, response =>
                        {
                            City = response.City;
                            OnRankingListReceived(response.Users);
                        });
                    }

                    break;
                default:
                    // Any RankingType value outside the three handled cases throws here during
                    // Awake.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnRankingListReceived(UserRankElement[] users)
        {
            // The popup is killed before the null check, so a null list still ends loading; old
            // rows are removed and none are added.
            _loadingPopup.Kill();
            transform.DestroyChildren();
            if (users == null) return;

            var rankedList = new List<UserRankElement>();
            rankedList.AddRange(users);
            // Rows are ordered by ascending Rank whatever order the service returns; for example,
            // ranks 3, 1, 2 become 1, 2, 3.
            rankedList.Sort((x, y) => x.Rank.CompareTo(y.Rank));


            foreach (var element in rankedList)
            {
                var item = Instantiate(RankingListElement);
                item.transform.SetParent(transform, false);
                // Each row goes last, so sibling order follows the sorted list.
                item.transform.SetAsLastSibling();
                UserRankElementViewController controller;
                // A row prefab without UserRankElementViewController is still added but keeps its
                // default contents.
                if (item.TryGetComponent(out controller)) controller.Model = element;
            }
        }

        private void ShowNoPostCodePopup()
        {
            var popupContainer = new Dictionary<PopupElements, string>
            {
                {PopupElements.Title, _localization.GetText("NoPostCodeFoundTitle")},
                {PopupElements.Description, _localization.GetText("NoPostCodeFoundDesc")},
                {PopupElements.Yes, _localization.GetText("Yes")},
                {PopupElements.No, _localization.GetText("No")}
            };

            var popup = PopupFactory.Instance.Create(popupContainer, PopupElements.YesAndNoWithTitleAndDesc, response =>
            {
                if (response == PopupElements.Yes)
                {
                    var command = ServiceContainer.Instance.GetService<ICommand>("OnShowNoPostCodePopupYesClicked");
                    if (command != null) command.Invoke();
                }
            });
            PopupRequest.Send(PopupPriority.Normal, popup);
        }
    }
}
