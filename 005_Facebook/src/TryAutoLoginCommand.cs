/*
 * Tries a login with credentials saved in PlayerPrefs and reports the outcome through three
 * UnityEvents. A standard login needs both a stored email and a stored password, while a Facebook
 * login needs only the stored email; anything else fires LoginFailed at once. A loading popup
 * shows while the login runs, and the response is dispatched once the popup has finished closing.
 */
using Evolution.UI.Popup;
using Evolution.Webservice.Enums;
using Evolution.Webservice.Interfaces;
using UnityEngine;
using UnityEngine.Events;

using WebServiceLocator = Evolution.Common.ServiceLocator<Evolution.Webservice.WebserviceLocator>;
using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;

public class TryAutoLoginCommand : MonoCommand
{
	public TryAutoLoginCommand()
	{

	}

	private IPopup _loadingPopup;

	public UnityEvent LoginFailed;

	public UnityEvent LoginSucceeded;

	public UnityEvent NewerVersionRequired;

	public override void Invoke(object args = null)
	{
		var userAuthmanager = WebServiceLocator.Instance.GetService<IUserAuthorization>();

		// "NotSet" and -1 are fallback values that mark a missing key.
		var email = PlayerPrefs.GetString("Email", "NotSet");
		var password = PlayerPrefs.GetString("Password", "NotSet");
		var authorizationMethod = PlayerPrefs.GetInt("AuthorizationMethod", -1);

		if (email != "NotSet" && password != "NotSet" && authorizationMethod == (int)AuthentificationMethod.Standard)
		{
			// The popup is stored before Login is called, so the response handler finds it even if
			// the callback runs at once.
			_loadingPopup = MonoSingleton<PopupFactory>.Instance.CreateLoadingPopup(ServiceLocator.Instance.GetService<Evolution.ILocalization>().GetText("LoggingIn"));

			userAuthmanager.Login(email, password, OnLoginResponseReceived);

			PopupRequest.Send(PopupPriority.High, _loadingPopup, false);

		}
		else if (email != "NotSet" && authorizationMethod == (int)AuthentificationMethod.Facebook)
		{
			_loadingPopup = MonoSingleton<PopupFactory>.Instance.CreateLoadingPopup(ServiceLocator.Instance.GetService<Evolution.ILocalization>().GetText("LoggingIn"));

			// Uses the same two-argument Login overload that LoginWithFacebookCommand calls with
			// its hashed id.
			userAuthmanager.Login(email, OnLoginResponseReceived);

			PopupRequest.Send(PopupPriority.High, _loadingPopup, false);
		}
		else
		{
			//triggers the on error event getting fired
			if (LoginFailed != null)
			{
				LoginFailed.Invoke();
			}
		}
	}

	private void OnLoginResponseReceived(LoginResponse loginResponse)
	{
		// Both branches map Logged_in to LoginSucceeded, Newer_version_required to
		// NewerVersionRequired and every other response to LoginFailed; this one waits for the
		// popup's Kill callback first.
		if (_loadingPopup != null)
		{
			_loadingPopup.Kill(() =>
			{
				switch (loginResponse)
				{
					case LoginResponse.Logged_in:

						if (LoginSucceeded != null)
						{
							LoginSucceeded.Invoke();
						}

						break;
					case LoginResponse.Newer_version_required:

						if (NewerVersionRequired != null)
						{
							NewerVersionRequired.Invoke();
						}

						break;
					default:

						if (LoginFailed != null)
						{
							LoginFailed.Invoke();
						}

						break;
				}
			});
		}
		else
		{
			switch (loginResponse)
			{
				case LoginResponse.Logged_in:

					if (LoginSucceeded != null)
					{
						LoginSucceeded.Invoke();
					}

					break;
				case LoginResponse.Newer_version_required:

					if (NewerVersionRequired != null)
					{
						NewerVersionRequired.Invoke();
					}

					break;
				default:

					if (LoginFailed != null)
					{
						LoginFailed.Invoke();
					}

					break;
			}
		}
	}
}
