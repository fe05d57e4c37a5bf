/*
 * Inspector-set component that looks up an ICommand service by the name of its Command enum value
 * and invokes it, optionally only once per enable.
 */
using Evolution.Common;
using Evolution.UI.ViewControllers;
using UnityEngine;

public class CommandInvoker : MonoBehaviour
{
	public Commands Command;

	public bool CanOnlyBeInvokedOnce;

	private bool _canInvoke;

	public CommandInvoker()
	{		
	}

	public void OnEnable()
	{
		_canInvoke = true;
	}

	public void InvokeCommand()
	{
		if (!_canInvoke && CanOnlyBeInvokedOnce)
		{
			return;
		}

		_canInvoke = false;
		ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<ICommand>(Command.ToString()).Invoke();
	}
}
