/*
 * Base for tutorial steps that fire lists of start or exit commands and remember, per tutorial,
 * whether it has been seen. Start runs Invoke or Exit when StartOnAwake is set, SetAsSeen stores
 * the flag, and HasSeenTutorial reads it back.
 */
using Evolution;
using Evolution.Common;
using Evolution.Interfaces;
using Evolution.UI.Popup;
using UnityEngine;

public abstract class TutorialTrigger : MonoCommand
{
    public bool StartOnAwake = false;

    public MonoCommand[] StartTriggers;
    public MonoCommand[] ExitTriggers;
    public string TutorialKey;
    public string PlayerPrefKey;

    protected IPlayerPrefs _playerPrefService;

    private ILocalKeyValueStore _keyValueStore;

    protected virtual void Awake()
    {
        _keyValueStore = Singleton<ServiceContainer>.Instance.GetService<ILocalKeyValueStore>();
        _playerPrefService = Singleton<ServiceContainer>.Instance.GetService<IPlayerPrefs>();
    }

    protected virtual void Start()
    {
        if (StartOnAwake && !HasSeenTutorial())
        {
             Invoke();
        }
        else if (StartOnAwake && HasSeenTutorial() && ExitTriggers != null)
        {
            Exit();
        }
    }

    /// <summary>
    /// A non-empty PlayerPrefKey takes precedence and is read from player prefs with default "0";
    /// otherwise the "TUTORIAL" key-value entry for TutorialKey is checked, and a missing entry
    /// counts as not seen. SetAsSeen writes only the key-value store.
    /// </summary>
    protected bool HasSeenTutorial()
    {
        string value;
        if (!string.IsNullOrEmpty(PlayerPrefKey))
            return _playerPrefService.Get(PlayerPrefKey, "0") == "1";
        return _keyValueStore.TryGetValue("TUTORIAL", TutorialKey, out value) ? value == "1" : false;
    }

    /// <summary>
    /// Overload resolution picks this form for Invoke(), and it forwards to the virtual
    /// Invoke(object) so that overrides run.
    /// </summary>
    public virtual void Invoke()
    {
        Invoke(null);
    }

    public override void Invoke(object args = null)
    {
        if (StartTriggers == null)
            return;
        foreach (MonoCommand startTrigger in StartTriggers)
            startTrigger.Invoke(null);
    }

    /// <summary>
    /// ExitTriggers must be assigned: a null array throws NullReferenceException in the foreach.
    /// </summary>
    public virtual void Exit()
    {
        foreach (MonoCommand exitTrigger in ExitTriggers)
            exitTrigger.Invoke();
    }

    protected void SetAsSeen()
    {
        _keyValueStore.SetValue("TUTORIAL", TutorialKey, "1", true);
    }
}
