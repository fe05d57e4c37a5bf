using Evolution.Common;
using Evolution.Interfaces;
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// Base class for tutorial, trigger class
/// 
///
/// Derive from this class to use it.
/// 
/// Create MonoCommand objects and attach them
/// to either the Start trigger or the Exit trigger.
/// Call Invoke() to fire the tutorial sequence.
/// </summary>
public abstract class TutorialTrigger : MonoCommand
{
    protected IPlayerPrefs _playerPrefService;
    public bool StartOnAwake = false;
    public MonoCommand[] OnExitTriggers;

    public MonoCommand[] OnStartTriggers;

    public string PlayerPrefKey;

    protected virtual void Awake()
    {
        _playerPrefService = ServiceLocator<ServiceContainer>.Instance.GetService<IPlayerPrefs>();
    }

    protected virtual void Start()
    {
        // With StartOnAwake set, an unseen tutorial starts, while a seen one runs only its exit
        // commands, and only when OnExitTriggers is set.
        if (StartOnAwake && !HasSeenTutorial())
            Invoke();
        else if (StartOnAwake && HasSeenTutorial())
            if (OnExitTriggers != null)
                Exit();
    }

    protected bool HasSeenTutorial()
    {
        // A missing value or anything other than "1" counts as not seen.
        return PlayerPrefs.GetString(PlayerPrefKey, "0") == "1";
    }

    public virtual void Invoke()
    {
        Invoke(null);
    }

    public override void Invoke(object args = null)
    {
        // Start commands run in array order, and a null array is skipped.
        if (OnStartTriggers != null)
            foreach (var trigger in OnStartTriggers)
            {
                trigger.Invoke(null);
            }
    }

    protected virtual void Exit()
    {
        // There is no null check here, so OnExitTriggers must be set before Exit is called.
        foreach (var command in OnExitTriggers)
            command.Invoke(null);
    }
}
