using Evolution.UI;
using KamisadoCore.Model;
using UnityEngine;

/// <summary>
/// Fills the Multiplayer screen's running, awaiting-reply and finished lists with
/// KamisadoSessionListButtons. Sessions are synchronized when the screen is built and on application focus
/// (SessionPollingActivator), and when the list is pulled down (UpdateSessionListCommand).
/// </summary>
public class KamisadoSessionListFeeder : MonoBehaviour
{
    public Transform RunningSessions;
    public Transform WaitingForAgreement;
    public Transform FinishedSessions;
    public GameObject SessionButtonPrefab;
    public UIRefreshDrag RefreshDrag;

    private SessionListFeeder<GameStateInfo> _feeder;

    private void Awake()
    {
        _feeder = new SessionListFeeder<GameStateInfo>(List(RunningSessions), List(WaitingForAgreement), List(FinishedSessions));
        gameObject.AddComponent<SessionPollingActivator<GameStateInfo>>();
        if (RefreshDrag != null)
            RefreshDrag.onThresholdExceeded.AddListener(() => new UpdateSessionListCommand<GameStateInfo>().Invoke());
    }

    private SessionListViewController<GameStateInfo> List(Transform list)
    {
        return list == null ? null : new SessionListViewController<GameStateInfo>(list, SessionButtonPrefab);
    }

    private void OnViewDidAppear()
    {
        _feeder.OnViewDidAppear();
    }

    private void OnDestroy()
    {
        _feeder.Dispose();
    }
}
