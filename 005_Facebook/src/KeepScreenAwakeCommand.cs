/*
 * Stops the device screen from dimming or sleeping once invoked.
 */
using UnityEngine;

public class KeepScreenAwakeCommand : MonoCommand
{
	public override void Invoke(object args = null)
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
}
