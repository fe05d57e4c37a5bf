/*
 * Displays a ResultStats. Assigning Model builds localized texts for the totals and percentages,
 * adds one line each for won, drawn and lost results under this transform, and adds matching
 * segments to the pie chart. Localization is resolved from the service container on first use.
 */
using Evolution;
using Evolution.Common;
using Evolution.Interfaces;
using Evolution.Ranking;
using Evolution.UI;
using Evolution.UI.ViewControllers;
using Evolution.UI.ViewControllers.Ranking;
using UnityEngine;

public class ResultsStatsViewController : MonoBehaviour, IViewModel<ResultStats>
{
    private ILocalization _localization;
    private ResultStats _model;
    public Color Draw;
    /// <summary>
    /// These are initial texts only; the Model setter overwrites all five.
    /// </summary>
    [HideInInspector] public string TotalDrawn = "Unentschieden: {0} ({1})";
    [HideInInspector] public string TotalLost = "Verloren: {0} ({1})";
    [HideInInspector] public string TotalMatches = "Spiele insgesamt: {0}";
    [HideInInspector] public string TotalPerfectMatches = "Perfekte Spiele: {0}";
    [HideInInspector] public string TotalWon = "Gewonnen: {0} ({1})";

    public Color Lost;
    public UIPieChartController PieChartController;
    public GameObject ResultLinePrefab;
    public Color TextColor;
    public Color Won;

    public ILocalization Localization
    {
        get { return _localization ?? (_localization = Singleton<ServiceContainer>.Instance.GetService<ILocalization>()); }
    }

    #region IViewModel

    public ResultStats Model
    {
        get { return _model; }
        set
        {
            _model = value;
            TotalMatches = string.Format("{0}: {1}", Localization.GetText("ClosedGames"), _model.MatchesTotal);
            // {2:P0} prints a fraction as a whole percentage, so 0.25 appears as 25 with the
            // culture's percent sign.
            TotalWon = string.Format("{0}: {1} ({2:P0})", Localization.GetText("Won"), _model.WonTotal,
                _model.WonPercentage);
            TotalLost = string.Format("{0}: {1} ({2:P0})", Localization.GetText("Lost"), _model.LostTotal,
                _model.LostPercentage);
            TotalDrawn = string.Format("{0}: {1} ({2:P0})", Localization.GetText("Draw"), _model.DrawnTotal,
                _model.DrawPercentage);
            TotalPerfectMatches = string.Format("{0}: {1}", Localization.GetText("PerfectGames"),
                _model.PerfectMatchesTotal);
            // Sibling indexes 1 to 3 place the won, drawn and lost lines after child 0.
            InstantiateLine(TotalWon, Won, TextColor, 1);
            InstantiateLine(TotalDrawn, Draw, TextColor, 2);
            InstantiateLine(TotalLost, Lost, TextColor, 3);
            // Each assignment adds three more lines and three more segments; nothing here removes
            // earlier ones.
            PieChartController.AddSegment(new PieChartSegment(_model.WonPercentage, Won));
            PieChartController.AddSegment(new PieChartSegment(_model.LostPercentage, Lost));
            PieChartController.AddSegment(new PieChartSegment(_model.DrawPercentage, Draw));
        }
    }

    #endregion

    /// <summary>
    /// Creates a line under this transform at the given sibling index. ResultLineView is added when
    /// the prefab lacks it, so TryGetComponent then finds it and sets the colors and text.
    /// </summary>
    private void InstantiateLine(string text, Color color, Color textColor, int index)
    {
        var line = Instantiate(ResultLinePrefab);
        line.transform.SetParent(transform, false);
        line.transform.SetSiblingIndex(index);
        ResultLineView resultLineView;
        if (line.GetComponent<ResultLineView>() == null) line.AddComponent<ResultLineView>();
        if (line.TryGetComponent(out resultLineView))
        {
            resultLineView.Color = color;
            resultLineView.Text = text;
            resultLineView.TextColor = textColor;
        }
    }
}
