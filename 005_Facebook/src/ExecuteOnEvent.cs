/*
 * Invokes one UnityEvent, wired in the inspector, when Unity sends any lifecycle message whose
 * flag is set in Event; each handler tests its own flag and then calls Execute.
 */
using Evolution.Common;
using UnityEngine;
using UnityEngine.Events;

public class ExecuteOnEvent : MonoBehaviour
{
    [EnumFlag]
    public ExecuteOn Event;
    public UnityEvent Command;

    private void Awake()
    {
        if (Event.HasFlag(ExecuteOn.Awake))
            Execute();
    }

    private void Start()
    {
        if (Event.HasFlag(ExecuteOn.Start))
            Execute();
    }

    private void OnEnable()
    {
        if (Event.HasFlag(ExecuteOn.Enable))
            Execute();
    }

    private void OnDisable()
    {
        if (Event.HasFlag(ExecuteOn.Disable))
            Execute();
    }

    private void OnDestroy()
    {
        if (Event.HasFlag(ExecuteOn.Destroy))
            Execute();
    }

    /// <summary>
    /// The Update flag fires the event every frame.
    /// </summary>
    private void Update()
    {
        if (Event.HasFlag(ExecuteOn.Update))
            Execute();
    }

    private void OnApplicationFocus(bool gotFocus)
    {
        // Only a gain of focus can fire; a loss returns at once.
        if (!gotFocus)
            return;

        if (Event.HasFlag(ExecuteOn.OnApplicationFocus))
            Execute();
    }

    private void LateUpdate()
    {
        if (Event.HasFlag(ExecuteOn.LateUpdate))
            Execute();
    }

    private void Execute()
    {
        // An unassigned event is skipped rather than invoked.
        if (Command != null)
            Command.Invoke();
    }
}
