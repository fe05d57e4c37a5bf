/*
 * Fills a content area with one friend-stats row per entry once ranking data arrives. Awake shows
 * a loading popup and asks the ranking service for friend stats. The reply handler kills that
 * popup, records whether anything came back, and instantiates a row prefab per entry, handing each
 * its stats through the row controller's Model setter. A second path pairs the friend list with
 * stats and substitutes stats built from the user for friends that have none.
 */
using Evolution.Common;
using Evolution.Interfaces;
using Evolution.Ranking;
using Evolution.Social;
using Evolution.UI.Popup;
using Evolution.Webservice;
using UnityEngine;

namespace Evolution.UI.ViewControllers.Ranking
{
    public class FriendStatsPopulator : MonoBehaviour
    {
        public Transform Content;
        public GameObject FriendStatsElement;

        /// <summary>
        /// Set by either reply handler. It is true when the received list is empty, or null in the
        /// friend-list path.
        /// </summary>
        public bool NoResultsFound;

        /// <summary>
        /// Created in Awake and killed by whichever reply handler runs, so the popup stays up until
        /// rows are being built.
        /// </summary>
        private IPopup _loadingPopup;

        private void Awake()
        {
            IRankingService rankingService = WebserviceLocator.Instance.GetService<IRankingService>();
            ILocalization localization = ServiceContainer.Instance.GetService<ILocalization>();

            _loadingPopup = PopupFactory.Instance.CreateLoadingPopup(localization.GetText("PleaseWait"));
            PopupRequest.Send(PopupPriority.Normal, _loadingPopup, false);

            // The callback runs later, and the loading popup stays visible until then. On this
            // path only received stats entries are listed, not friends who lack stats.
            rankingService.GetFriendStats(PopulateFoundStatsOnly);
        }

        /// <summary>
        /// Chains a friend-list request after stats arrive. The stats array is captured in the
        /// lambda so both reach OnFriendsReceived together.
        /// </summary>
        private void OnFriendStatsReceived(StatsVersusUser[] pvpStats)
        {
            IFriendManager friendManager = ServiceContainer.Instance.GetService<IFriendManager>();
            friendManager.GetFriends((friends) => OnFriendsReceived(friends, pvpStats));
        }

        private void OnFriendsReceived(User[] friends, StatsVersusUser[] pvpStats)
        {
            _loadingPopup.Kill(null);

            // Null and empty friend lists both count as no results, but only null ends the method
            // early; an empty array simply loops zero times.
            NoResultsFound = friends == null || friends.Length == 0;

            if (friends == null)
                return;

            foreach (User user in friends)
            {
                // Instantiate element and sets parent
                var element = Instantiate(FriendStatsElement);
                // Passing false keeps the prefab's local position, scale and anchors relative to
                // the new parent instead of preserving its world placement.
                element.transform.SetParent(Content, false);

                // Pass through data to controller
                var controller = element.GetComponent<FriendStatsViewController>();

                // Stats are matched to friends by UserId. A friend with no matching entry, or any
                // friend when no stats arrived, gets stats built from the User itself, so every
                // friend still gets a row.
                if (pvpStats != null)
                    controller.Model = pvpStats.Find(stat => stat.UserId == user.UserId) ??
                                       StatsVersusUser.FromUser(user);
                else
                    controller.Model = StatsVersusUser.FromUser(user);
            }
        }

        /// <summary>
        ///     Populates the screen with the received friend stats only.
        /// </summary>
        private void PopulateFoundStatsOnly(StatsVersusUser[] pvpStats)
        {
            _loadingPopup.Kill(null);

            // True only when the reply is an empty array.
            NoResultsFound = pvpStats.Length == 0;

            //Populate Friends
            foreach (StatsVersusUser user in pvpStats)
            {
                // Instantiate element and sets parent
                var element = Instantiate(FriendStatsElement);
                element.transform.SetParent(Content, false);

                // Pass through data to controller
                var controller = element.GetComponent<FriendStatsViewController>();
                // Assigning Model makes the row controller rebuild its pie chart and legend right
                // away.
                controller.Model = user;
            }
        }
    }
}
