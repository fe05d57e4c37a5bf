/*
 * Loads the player's statistics and world rank and shows them only once both have arrived. Awake
 * fetches the key-value and ranking services, hides Content and starts both requests behind one
 * loading popup. Each callback hands its result to a sub-view and calls CloseLoadingPopup. That
 * method counts arrivals and, on the second one, reveals Content and kills the popup. The
 * statistics arrive as a group of string pairs, which GetResultStats maps into a ResultStats with
 * "0" for any missing entry.
 */
using System;
using System.Collections.Generic;
using Evolution.Common;
using Evolution.EVODebug;
using Evolution.Ranking;
using Evolution.UI.Popup;
using Evolution.Webservice;
using Evolution.Webservice.Interfaces;
using Evolution.Webservice.RestModels;
using UnityEngine;

namespace Evolution.UI.ViewControllers.Ranking
{
    public class PlayerStatsViewController : MonoBehaviour
    {
        /// <summary>
        /// Group key under which the key-value service holds these statistics.
        /// </summary>
        private const string GroupIdentifier = "STATISTICS";

        private Dictionary<string, string> _rawData = new Dictionary<string, string>();

        private IKeyValueService _keyValueService;
        private IRankingService _rankingService;
        private ILocalization _localization;
        private ResultStats _resultStats;
        /// <summary>
        /// Number of the two requests that have completed; Content appears when it reaches 2.
        /// </summary>
        private int _loaded;

        public ResultsStatsViewController ResultsStatsViewController;
        public RankViewController WorldRankViewController;

        public GameObject Content;
        private IPopup _loadingPopup;

        private void Awake()
        {
            _localization = ServiceContainer.Instance.GetService<ILocalization>();
            _keyValueService = WebserviceLocator.Instance.GetService<IKeyValueService>();
            
            if (_keyValueService == null)
            {
                IHDebug.Logger.Info("Unable to get KeyValueService. Was it initialized correctly?");
                // The component removes itself and returns before Content is hidden or any request
                // is sent.
                Destroy(this);
                return;
            }

            _rankingService = WebserviceLocator.Instance.GetService<IRankingService>();

            if (_rankingService == null)
            {
                IHDebug.Logger.Info("Unable to get RankingService. Was it initialized correctly?");
                Destroy(this);
                return;
            }

            Content.SetActive(false);
            GetRawData();
        }

        private void GetRawData()
        {
            _loadingPopup = PopupFactory.Instance.CreateLoadingPopup(_localization.GetText("PleaseWait"));
            PopupRequest.Send(PopupPriority.Normal, _loadingPopup);

            _keyValueService.GetGroupValues(GroupIdentifier, OnUserStatsReceived);

            _rankingService.GetWorldRank(rankResponse =>
            {
                WorldRankViewController.Model = rankResponse;
                CloseLoadingPopup();
            });
        }

        private void OnUserStatsReceived(Dictionary<string, string> pairs)
        {
            _rawData = pairs;
            
            ResultsStatsViewController.Model = GetResultStats();
            CloseLoadingPopup();
        }

        private void CloseLoadingPopup()
        {
            _loaded++;
            // The two callbacks may return in either order; whichever comes second opens the view.
            if (_loaded == 2)
            {
                Content.SetActive(true);
                _loadingPopup.Kill();
            }
        }

        private ResultStats GetResultStats()
        {
            var won = "0";
            var lost = "0";
            var drawn = "0";
            var total = "0";
            var perfects = "0";

            if (_rawData != null)
            {
                var wonPair = _rawData.Find(keyValuePair => keyValuePair.Key == "Won");
                var lostPair = _rawData.Find(keyValuePair => keyValuePair.Key == "Lost");
                var drawnPair = _rawData.Find(keyValuePair => keyValuePair.Key == "Drawn");
                var totalPair = _rawData.Find(keyValuePair => keyValuePair.Key == "TotalMatches");
                var perfectsPair = _rawData.Find(keyValuePair => keyValuePair.Key == "PerfectMatches");

                // A result equal to a default pair (null key and value) is taken as not found and
                // yields "0". For example, pairs holding only Won=5 give total 0, won 5, lost 0,
                // drawn 0 and perfects 0.
                won = wonPair.Equals(new KeyValuePair<string, string>()) ? "0" : wonPair.Value;
                lost = lostPair.Equals(new KeyValuePair<string, string>()) ? "0" : lostPair.Value;
                drawn = drawnPair.Equals(new KeyValuePair<string, string>()) ? "0" : drawnPair.Value;
                total = totalPair.Equals(new KeyValuePair<string, string>()) ? "0" : totalPair.Value;
                perfects = perfectsPair.Equals(new KeyValuePair<string, string>()) ? "0" : perfectsPair.Value;
            }

            // The argument order is total, won, lost, drawn, perfects, not the order in which the
            // values were read.
            return new ResultStats(
                total,
                won,
                lost,
                drawn,
                perfects);
        }
    }
}
