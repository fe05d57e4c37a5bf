/*
 * Runs a list of commands when Unity sends the lifecycle messages chosen in a flags field. Each
 * message handler checks its own flag and, if it is set, calls ExecuteCommands, which can also be
 * called directly. Several flags may be set at once, so one component can fire on several events.
 */
using Evolution.Common;
using UnityEngine;

public class ExecuteCommandOnEvent : MonoBehaviour
{
    public MonoCommand[] Commands;
    [EnumFlag]
    public ExecuteOn ExecuteOnEvent;

    private void Awake()
    {
        if (ExecuteOnEvent.HasFlag(ExecuteOn.Awake))
            ExecuteCommands();
    }

    private void Start()
    {
        if (ExecuteOnEvent.HasFlag(ExecuteOn.Start))
            ExecuteCommands();
    }

    private void OnEnable()
    {
        if (ExecuteOnEvent.HasFlag(ExecuteOn.Enable))
            ExecuteCommands();
    }

    private void OnDisable()
    {
        if (ExecuteOnEvent.HasFlag(ExecuteOn.Disable))
            ExecuteCommands();
    }

    /// <summary>
    /// With the Update flag set, every command runs once each frame.
    /// </summary>
    private void Update()
    {
        if (ExecuteOnEvent.HasFlag(ExecuteOn.Update))
            ExecuteCommands();
    }

    private void LateUpdate()
    {
        if (ExecuteOnEvent.HasFlag(ExecuteOn.LateUpdate))
            ExecuteCommands();
    }

    private void OnDestroy()
    {
        if (ExecuteOnEvent.HasFlag(ExecuteOn.Destroy))
            ExecuteCommands();
    }

    private void OnApplicationFocus(bool gotFocus)
    {
        // Only gaining focus counts; losing focus returns before the flag is checked.
        if (!gotFocus)
            return;

        if (ExecuteOnEvent.HasFlag(ExecuteOn.OnApplicationFocus))
            ExecuteCommands();
    }

    public void ExecuteCommands()
    {
        foreach (var command in Commands)
        {
            command.Invoke();
        }
    }
}
