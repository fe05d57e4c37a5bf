/*
 * Refreshes the multiplayer session list through the game session manager while a low-priority
 * loading popup shows, then closes the popup when the refresh callback fires.
 */
using Evolution.Multiplayer;
using Evolution.UI.Popup;
using Evolution.UI.ViewControllers;
using KamisadoCore.Model;
using UnityEngine;

using ILocalization = Evolution.ILocalization;
using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;

public class UpdateSessionsCommand : ICommand
{
	private readonly ILocalization _localization;

	public UpdateSessionsCommand()
	{
		_localization = ServiceLocator.Instance.GetService<ILocalization>();
	}

	public void Invoke(object args = null)
	{
		var loadingPopup = MonoSingleton<PopupFactory>.Instance.CreateLoadingPopup(_localization.GetText("FetchingSessions"));
		PopupRequest.Send(PopupPriority.Low, loadingPopup, false);

		// The callback's argument is ignored, so the popup closes whatever the refresh returns.
		ServiceLocator.Instance.GetService<IGameSessionManager<GameStateInfo>>().DoRefresh(x =>				
		{
				if (loadingPopup != null)
				{
					loadingPopup.Kill();
				}
			});
	}
}
