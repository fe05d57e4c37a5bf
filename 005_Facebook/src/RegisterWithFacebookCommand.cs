/*
 * Logs in to Facebook and hands the user's Graph profile dictionary to a caller-supplied action,
 * without contacting the game webservice. Invoke starts the login only when args is an Action that
 * takes the result dictionary, and it keeps that action in _resultAction for the Graph callback. A
 * successful login requests name and email from /me behind a loading popup. Errors show a popup
 * with the raw error text, while a cancelled login ends silently.
 */
using System;
using System.Collections.Generic;
using Evolution.UI.Popup;
using Evolution.UI.ViewControllers;
using Facebook.Unity;
using UnityEngine;

using ILocalization = Evolution.ILocalization;
using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;

public class RegisterWithFacebookCommand : ICommand
{
	private readonly ILocalization _localization;
	private Action<IDictionary<string, object>> _resultAction;

	public RegisterWithFacebookCommand()
	{
		_localization = ServiceLocator.Instance.GetService<ILocalization>();
	}

	private void OnFacebookLoginResult(ILoginResult result)
	{
		if (result.Cancelled)
		{
			return;
		}

		if (result.Error != null)
		{
			Debug.Log("Facebook login failed with error: " + result.Error);

			var popupElements = new Dictionary<PopupElements, string>
			{
				{PopupElements.Header, _localization.GetText("LoginFailed")},
				{PopupElements.Description, result.Error},
				{PopupElements.OkButton, _localization.GetText("Ok")}
			};

			var popup = MonoSingleton<PopupFactory>.Instance.Create(popupElements, PopupElements.Header | PopupElements.Description | PopupElements.OkButton, null);
			PopupRequest.Send(PopupPriority.High, popup, false);
		}
		else
		{
			if (FB.IsLoggedIn)
			{
				var popup = MonoSingleton<PopupFactory>.Instance.CreateLoadingPopup(_localization.GetText("PleaseWait"));
				PopupRequest.Send(PopupPriority.High, popup, false);
				FB.API("/me?fields=name,email", HttpMethod.GET, graphResult =>
				{
					popup.Kill();
					OnFacebookDataReceived(graphResult);
				});
			}
		}
	}

	private void OnFacebookDataReceived(IGraphResult result)
	{
		var dict = result.ResultDictionary;

		if (_resultAction != null)
		{
			_resultAction(dict);
		}
	}

	public void Invoke(object args = null)
	{
		var permissions = new[] { "email" };
		// Any other args type, including null, yields null here, and nothing further happens.
		_resultAction = args as Action<IDictionary<string, object>>;
		if (_resultAction != null)
		{
			FB.LogInWithReadPermissions(permissions, OnFacebookLoginResult);
		}
	}
}
