/*
 * Challenges either a random player or a given user, showing a loading popup while the session
 * manager works. The popup is kept in a field so the response callback can close it. Only after it
 * closes is the response handled: success goes back one screen, and an existing session between
 * the players shows an informational popup. The connection-error and pending-match codes do
 * nothing further.
 */
using System;
using System.Collections.Generic;
using Evolution;
using Evolution.Multiplayer;
using Evolution.UI.Popup;
using Evolution.UI.ViewControllers;
using Evolution.Webservice.Enums;
using KamisadoCore.Model;

public class ChallengeUserCommand : ICommand
{
	private IPopup _loadingPopup;
	private ILocalization _localization;
	private IGameSessionManager<GameStateInfo> _sessionManager;

	public ChallengeUserCommand()
	{
		_sessionManager = Singleton<ServiceContainer>.Instance.GetService<IGameSessionManager<GameStateInfo>>();
		_localization = Singleton<ServiceContainer>.Instance.GetService<ILocalization>();
	}

	public void Invoke(object args = null)
	{
		_loadingPopup = MonoSingleton<PopupFactory>.Instance.CreateLoadingPopup(_localization.GetText("LookingForPlayer"));
		PopupRequest.Send(PopupPriority.High, _loadingPopup);

		// A null argument means a random opponent; otherwise args must be a boxed int user id, or
		// the cast throws.
		if (args == null)
		{
            _sessionManager.ChallengeRandomUser(OnChallengeResponseReceived);    
		}
		else
		{
            var userId = (int) args;
            _sessionManager.ChallengeUser(userId, OnChallengeResponseReceived);
		}
		
	}

	private void OnChallengeResponseReceived(ChallengeUserResponseCode responseCode)
	{
		// Handling runs in Kill's callback, so any navigation or new popup follows the loading
		// popup's removal.
		_loadingPopup.Kill(() =>
		{
			switch (responseCode)
			{
				case ChallengeUserResponseCode.ConnectionError:
					break;

				case ChallengeUserResponseCode.RequestSuccessful:
					Singleton<ServiceContainer>.Instance.GetService<IScreenManager>().GoBack();
					break;

				case ChallengeUserResponseCode.ExistentMatchSessionToStartBetweenPlayers:
					var dictionary = new Dictionary<PopupElements, string>();
					dictionary.Add(PopupElements.Header, _localization.GetText("SessionAlreadyRunning"));
					dictionary.Add(PopupElements.Body, _localization.GetText("SessionAlreadyRunningDesc"));
					dictionary.Add(PopupElements.LeftButton, _localization.GetText("Ok"));
					var popup = MonoSingleton<PopupFactory>.Instance.Create(dictionary, PopupElements.Header | PopupElements.Body | PopupElements.LeftButton);
					PopupRequest.Send(PopupPriority.Requires, popup);

					break;
				case ChallengeUserResponseCode.PlayerWithPendingMatch:
					break;
				default:
					// Unlisted codes throw here, inside that callback.
					throw new ArgumentOutOfRangeException("responseCode");
			}
		});
	}
}
