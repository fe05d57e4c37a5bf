/*
 * Component that switches to its configured screen with the chosen transitions, at most once per
 * enable.
 */
using Evolution;
using Evolution.UI;
using UnityEngine;

public class ChangeScreenCommand : MonoBehaviour
{
	private bool _canInvoke;
	public bool DontPushOnStack;
	public Transition InTransition;

	public Transition OutTransition;
	public TransitionOrder PlaySynchroniously = TransitionOrder.WithoutWait;

	public UIScreen Screen;

	private IScreenManager _screenManager;

	private void Awake()
	{
		_screenManager = Singleton<ServiceContainer>.Instance.GetService<IScreenManager>();
	}

	public void OnEnable()
	{
		_canInvoke = true;
	}

	public void ChangeScreen()
	{
		// _canInvoke is reset only in OnEnable, so later calls do nothing until the object is
		// re-enabled.
		if (!_canInvoke) return;

		// The flag is cleared even when the target screen is already current.
		_canInvoke = false;
		if (_screenManager.Current.Value == Screen)
			return;

		_screenManager.ChangeScreen(Screen, DontPushOnStack, InTransition, OutTransition, PlaySynchroniously);
	}
}
