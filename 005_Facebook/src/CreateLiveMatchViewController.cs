using Evolution;
using Evolution.Common;
using Evolution.Multiplayer;
using Evolution.UI.Popup;
using Evolution.Webservice;
using KamisadoCore.Model;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Searches for a live opponent on start and keeps asking until the service returns one, then
/// switches the indicator and button to the found state.
/// </summary>
public class CreateLiveMatchViewController : MonoBehaviour
{
    public Text ButtonLabel;
    public ActivityIndicatorViewController ActivityIndicator;
    public float WaitTime = 2f;
    private int _opponentId = -1;

    public void Start()
    {
        ActivityIndicator.Text = ServiceLocator<ServiceContainer>.Instance.GetService<ILocalization>().GetText("LookingForPlayer");
        ServiceLocator<WebserviceLocator>.Instance.GetService<ISessionService<GameStateInfo>>().FindLiveMatch(OnRespond);
    }

    /// <summary>
    /// An OpponentId of -1 means no opponent yet; any other value is treated as a match.
    /// </summary>
    private void OnRespond(GameSessionService<GameStateInfo>.FindLiveMatchResponse response)
    {
        // if we are good, we can proceed
        if (response.OpponentId != -1)
        {
            ActivityIndicator.Text = ServiceLocator<ServiceContainer>.Instance.GetService<ILocalization>().GetText("Foundplayer");
            // Zero rotation stops the spinner so the indicator reads as finished rather than still
            // searching.
            ActivityIndicator.RotationSpeed = 0;
            ButtonLabel.text = ServiceLocator<ServiceContainer>.Instance.GetService<ILocalization>().GetText("GoToSession");
            _opponentId = response.OpponentId;
        }
        else
        {
            // otherwise retry every few seconds
            StartCoroutine(WaitAndFireAgain());
        }
    }

    public void Cancel()
    {
        gameObject.GetInterface<IPopup>().Kill();
        if (_opponentId != -1)
            OpenSession(_opponentId);
    }

    /// <summary>
    /// After a match was found the button goes to the session: the sessions are fetched, the new one with
    /// the opponent becomes the active session and opens as a click on it in the session list does.
    /// </summary>
    private static void OpenSession(int opponentId)
    {
        var sessions = ServiceLocator<ServiceContainer>.Instance.GetService<IGameSessionManager<GameStateInfo>>();
        sessions.DoRefresh(synchronized =>
        {
            // A refresh that did not run (another one was under way, or it failed) may not hold the session yet.
            var session = sessions.GameSessions.Values.FirstOrDefault(s => s.MyOpponentId == opponentId && !s.IsOver);
            if (session == null)
                return;
            sessions.GameSession = session;
            ServiceLocator<ServiceContainer>.Instance.GetService<Evolution.UI.ViewControllers.ICommand>("SessionListButtonClickedCommand").Invoke();
        });
    }

    /// <summary>
    /// Each failed response schedules exactly one new request after WaitTime seconds, so only one
    /// search is pending at a time.
    /// </summary>
    private IEnumerator WaitAndFireAgain()
    {
        yield return new WaitForSeconds(WaitTime);
        ServiceLocator<WebserviceLocator>.Instance.GetService<ISessionService<GameStateInfo>>().FindLiveMatch(OnRespond);
    }
}
