/*
 * Renders one opponent's won, lost and drawn record as a pie chart plus a text legend. Setting
 * Model is the only entry point. It clears the chart, turns the three counts into fractions of the
 * total, adds three colored segments in draw, won, lost order, and rebuilds the legend rows with
 * localized labels. A null model falls back to three empty segments and zeroed legend rows.
 */
using Evolution.Common;
using Evolution.Interfaces;
using Evolution.Social;
using UnityEngine;

namespace Evolution.UI.ViewControllers.Ranking
{
    public class FriendStatsViewController : MonoBehaviour, IViewModel<StatsVersusUser>
    {
        public UIPieChartController PieChartController;
        public Transform PieChartLegend;
        public GameObject LegendPrefab;

        /// <summary>
        /// Copied from the model on each assignment, and empty when the model is null.
        /// </summary>
        public string Name;

        public Color WinColor;
        public Color LostColor;
        public Color DrawColor;

        private StatsVersusUser _model;

        /// <summary>
        /// Fetched in Awake and used by AddToLegend, so Model must not be set before Awake runs.
        /// For an active prefab, Unity runs Awake inside Instantiate, before the populator assigns
        /// Model.
        /// </summary>
        private ILocalization _localization;

        #region IViewModel members

        public StatsVersusUser Model
        {
            get { return _model; }
            set
            {
                _model = value;

                // Clearing first means a repeated assignment, including null, never stacks new
                // segments on top of old ones.
                PieChartController.ClearSegments();

                if (value != null)
                {
                    Name = _model.Name;

                    int total = _model.Drawn + _model.Lost + _model.Won;
                    float won = 0f, draw = 0f, lost = 0f;

                    // Skipping the division when no matches were played keeps all fractions at 0
                    // instead of NaN. Example: Won 3, Lost 1, Drawn 0 gives a total of 4 and
                    // fractions 0.75, 0.25 and 0.
                    if (total != 0)
                    {
                        won = (float) _model.Won / total;
                        lost = (float) _model.Lost / total;
                        draw = (float) _model.Drawn / total;
                    }

                    PieChartController.ClearSegments();

                    // The chart places segments in the order they are added, so draw takes the
                    // first slice, then won, then lost. The legend lists them in a different
                    // order.
                    PieChartController.AddSegment(new PieChartSegment(draw, DrawColor));
                    PieChartController.AddSegment(new PieChartSegment(won, WinColor));
                    PieChartController.AddSegment(new PieChartSegment(lost, LostColor));

                    PieChartLegend.DestroyChildren();

                    AddToLegend("Won", _model.Won, won, WinColor);
                    AddToLegend("Lost", _model.Lost, lost, LostColor);
                    AddToLegend("Draw", _model.Drawn, draw, DrawColor);
                }
                else
                {
                    // value is null here, so ShowDefaultView always blanks Name on this path.
                    ShowDefaultView(value);
                }
            }
        }

        #endregion

        #region MonoBehaviourMethods

        private void Awake()
        {
            _localization = ServiceContainer.Instance.GetService<ILocalization>();
        }

        #endregion

        private void AddToLegend(string key, int count, float percentage, Color color)
        {
            var element = Instantiate(LegendPrefab);
            element.transform.SetParent(PieChartLegend, false);
            var resultLine = element.GetComponent<ResultLineView>();
            resultLine.Color = color;
            // Example: key Won, count 3 and percentage 0.75 give the localized label followed by
            // ": 3 (75.0 %)". The exact percent layout depends on the current culture.
            resultLine.Text = string.Format("{0}: {1} ({2:P1})", _localization.GetText(key), count, percentage);
        }

        /// <summary>
        /// Accepts any User so a name can be shown without stats. With null it shows an empty name,
        /// all-zero segments and a zeroed legend.
        /// </summary>
        private void ShowDefaultView(User user)
        {
            Name = user != null ? user.Name : string.Empty;

            PieChartController.AddSegment(new PieChartSegment(0f, DrawColor));
            PieChartController.AddSegment(new PieChartSegment(0f, WinColor));
            PieChartController.AddSegment(new PieChartSegment(0f, LostColor));

            PieChartLegend.DestroyChildren();

            AddToLegend("Won", 0, 0, WinColor);
            AddToLegend("Lost", 0, 0, LostColor);
            AddToLegend("Draw", 0, 0, DrawColor);
        }
    }
}
