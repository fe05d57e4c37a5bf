/*
 * Restores the device's own screen sleep timeout, SleepTimeout.SystemSetting, when invoked.
 */
using UnityEngine;

public class SetDefaultScreenSettingsCommand : MonoCommand
{
	public SetDefaultScreenSettingsCommand()
	{
	}

	public override void Invoke(object args = null)
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}
}
