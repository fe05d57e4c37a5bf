/*
 * Popup that shows another user's match statistics. Awake hides the object and resolves
 * localization and the key-value service. Init then shows a loading popup and requests the user's
 * STATISTICS group values; the callback removes the loading popup, shows this popup and hands the
 * counts to ResultsStatsView. Kill raises Closed and the optional callback, then destroys the
 * object, after a closing transition when one is present.
 */
using System;
using System.Collections.Generic;
using Evolution;
using Evolution.Common;
using Evolution.Ranking;
using Evolution.Social;
using Evolution.UI;
using Evolution.UI.Popup;
using Evolution.Webservice;
using Evolution.Webservice.Enums;
using Evolution.Webservice.Interfaces;
using UnityEngine;

public class OpponentStatsViewController : MonoBehaviour, IPopup
{
    private const string GroupId = "STATISTICS";
    /// <summary>
    /// Backs the Closed event, which is raised only from Kill.
    /// </summary>
    private Action _closed;
    private IKeyValueService _keyValueService;
    private IPopup _loadingPopup;
    private ILocalization _localization;
    private Dictionary<string, string> _rawData;
    public InstantiatePrefab FullBodyPortrait;
    public ResultsStatsViewController ResultsStatsView;
    public string Username;

    public OnUserInitialized OnUserInitialized;

    #region IPopup

    Transform IPopup.transform
    {
        get { return transform; }
    }

    public event Action Closed
    {
        add { _closed += value; }
        remove { _closed -= value; }
    }

    public void Show()
    {
        gameObject.SetActive(true);

        // When a component implementing ITransition is present, it plays the opening with the
        // Custom transition; otherwise the object just becomes active.
        var trans = gameObject.GetInterface<ITransition>();
        if (trans != null)
        {
            trans.OpenPanel(() => { }, Transition.Custom, 1f);
        }
    }

    public void Kill()
    {
        Kill(null);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Closed listeners run before onKilled, and both run before Destroy, whether or not there is a
    /// transition.
    /// </summary>
    public void Kill(Action onKilled = null)
    {
        var trans = gameObject.GetInterface<ITransition>();
        if (trans != null)
        {
            trans.ClosePanel(true, () =>
            {
                if (_closed != null)
                {
                    _closed();
                }

                if (onKilled != null)
                {
                    onKilled();
                }

                // Unity's overloaded null check is true for an already destroyed object, which
                // skips a second Destroy.
                if (gameObject != null) Destroy(gameObject);
            },
                Transition.Custom, 1f);
        }
        else
        {
            if (_closed != null)
                _closed();

            if (onKilled != null)
                onKilled();

            if (gameObject != null) Destroy(gameObject);
        }
    }

    public void SetParent(Transform parent)
    {
        transform.SetParent(parent, false);
    }

    #endregion

    private void Awake()
    {
        // Starts hidden so nothing shows until HandleRawData calls Show.
        Hide();
        _localization = Singleton<ServiceContainer>.Instance.GetService<ILocalization>();
        _keyValueService = Singleton<WebserviceLocator>.Instance.GetService<IKeyValueService>();
    }

    /// <summary>
    /// Needs Awake to have run, since it uses the localization and key-value services resolved
    /// there.
    /// </summary>
    public void Init(User user)
    {
        Username = user.Name;
        _loadingPopup = PopupFactory.Instance.CreateLoadingPopup(_localization.GetText("PleaseWait"));
        PopupRequest.Send(PopupPriority.High, _loadingPopup, false);
        // HandleRawData runs when the values arrive and relies on the _loadingPopup set above.
        _keyValueService.GetGroupValues(user.UserId, GroupId, HandleRawData);
        // Raised right after the request is sent, whether or not data has arrived yet.
        if (OnUserInitialized != null) OnUserInitialized.Invoke(user);
    }

    private void HandleRawData(Dictionary<string, string> data)
    {
        _loadingPopup.Kill();
        Show();
        _rawData = data;
        ResultsStatsView.Model = GetResultStats();
    }

    /// <summary>
    /// Each count defaults to "0" when no data came back or its key is missing; the "TotalMatches"
    /// key feeds the closed-games total.
    /// </summary>
    private ResultStats GetResultStats()
    {
        var wonData = "0";
        var lostData = "0";
        var drawnData = "0";
        var closedData = "0";
        var perfectData = "0";

        if (_rawData != null)
        {
            var wonPair = _rawData.Find(keyValuePair => keyValuePair.Key == "Won");
            var lostPair = _rawData.Find(keyValuePair => keyValuePair.Key == "Lost");
            var drawnPair = _rawData.Find(keyValuePair => keyValuePair.Key == "Drawn");
            var closedPair = _rawData.Find(keyValuePair => keyValuePair.Key == "TotalMatches");
            var perfectPair = _rawData.Find(keyValuePair => keyValuePair.Key == "PerfectMatches");
            // A pair equal to the default, with a null key and value, counts as not found.
            var def = default(KeyValuePair<string, string>);
            wonData = wonPair.Equals(def) ? "0" : wonPair.Value;
            lostData = lostPair.Equals(def) ? "0" : lostPair.Value;
            drawnData = drawnPair.Equals(def) ? "0" : drawnPair.Value;
            closedData = closedPair.Equals(def) ? "0" : closedPair.Value;
            perfectData = perfectPair.Equals(def) ? "0" : perfectPair.Value;
        }

        // The closed total goes first, followed by the won, lost, drawn and perfect counts.
        return new ResultStats(closedData, wonData, lostData, drawnData, perfectData);
    }
}

/// <summary>
/// Serializable so this User-typed UnityEvent can be set up in the Inspector; Init invokes it.
/// </summary>
[Serializable]
public class OnUserInitialized : UnityEngine.Events.UnityEvent<User>
{
}
