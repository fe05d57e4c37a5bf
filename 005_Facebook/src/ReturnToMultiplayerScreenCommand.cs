/*
 * Returns to the multiplayer screen after first trimming the screen history down to two entries.
 */
using Evolution.UI;

public class ReturnToMultiplayerScreenCommand : MonoCommand
{
	private IScreenManager _screenManager;

	public ReturnToMultiplayerScreenCommand()
	{
	}

	private void Awake()
	{
		_screenManager = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<IScreenManager>();
	}

	public override void Invoke(object args = null)
	{
		// With five history entries this pops three; the screen change is then skipped if the
		// current screen is already Multiplayer.
		while (_screenManager.History.Count > 2)
		{
			_screenManager.Pop();
		}

		if (_screenManager.Current.Value == UIScreen.Multiplayer)
		{
			return;
		}

		_screenManager.ChangeScreen(UIScreen.Multiplayer, true, Transition.FadeIn, Transition.None, TransitionOrder.NewOnTop);

	}
}
