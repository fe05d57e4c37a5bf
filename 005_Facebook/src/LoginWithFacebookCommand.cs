/*
 * Logs in to the game webservice through Facebook. Invoke stores the caller's arguments and
 * initializes the Facebook SDK; once that completes, it requests a login with email read
 * permission. A successful login fetches the user's Graph profile behind a loading popup. The
 * Facebook id is then salted, hashed with MD5 and sent to IUserAuthorization.Login, and the
 * response goes with the hash to the stored callback args. Errors show a popup, while a cancelled
 * login ends silently.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Evolution;
using Evolution.Common;
using Evolution.UI.Popup;
using Evolution.UI.ViewControllers;
using Evolution.Webservice.Enums;
using Evolution.Webservice.Interfaces;
using Facebook.Unity;
using UnityEngine;

public class LoginWithFacebookCommand : ICommand
{
	/// <summary>
	/// Kept across calls: Invoke replaces it only when args is non-null, and the webservice login
	/// callback reads it.
	/// </summary>
	private LoginViewController.LoginWithFacebookCommandArgs _cargs;
	private readonly ILocalization _localization;

	public LoginWithFacebookCommand()
	{
		_localization = ServiceLocator<ServiceContainer>.Instance.GetService<ILocalization>();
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
				{
					PopupElements.Description,
					String.Format("{0}\n\n{1}", _localization.GetText("FacebookLoginError"), result.Error)
				},
				{PopupElements.OkButton, _localization.GetText("Ok")}
			};

			var popup = MonoSingleton<PopupFactory>.Instance.Create(popupElements, PopupElements.Header | PopupElements.Description | PopupElements.OkButton, null);
			PopupRequest.Send(PopupPriority.High, popup, false);
		}
		else
		{
			// A result that is neither cancelled nor in error but still leaves FB.IsLoggedIn false
			// does nothing.
			if (FB.IsLoggedIn)
			{

				var popup = MonoSingleton<PopupFactory>.Instance.CreateLoadingPopup(_localization.GetText("PleaseWait"));
				PopupRequest.Send(PopupPriority.High, popup, false);
				FB.API("/me?fields=name,email", HttpMethod.GET, graphResult =>
				{
					popup.Kill();
					OnFacebookDataReceived(graphResult);
				}, null);
			}
		}
	}

	private void OnFacebookDataReceived(IGraphResult result)
	{
		if (result.Error == null)
		{
			var dict = result.ResultDictionary;

			var facebookId = dict["id"];

			var hash = facebookId + "YOUR_HASH_SALT";

			var md5Hasher = new MD5CryptoServiceProvider();
			var bytes = System.Text.Encoding.ASCII.GetBytes(hash);
			bytes = md5Hasher.ComputeHash(bytes);
			// BitConverter turns the 16 MD5 bytes into "AB-CD-..." form, and removing the dashes
			// leaves 32 lowercase hex digits.
			hash = BitConverter.ToString(bytes).Replace("-", string.Empty).ToLower();

			var userAuthmanager = ServiceLocator<Evolution.Webservice.WebserviceLocator>.Instance.GetService<IUserAuthorization>();

			if (userAuthmanager == null)
			{
				Debug.LogError("Unable to get service UserAuthorization");
				return;
			}

			// The hash travels with the response, so the callback receives the credential that was
			// used.
			userAuthmanager.Login(hash, response =>
			{
				_cargs.OnLoginResponseRecieved.Invoke(hash, response);
			});
		}
		else
		{
			Debug.Log("Facebook login failed: " + "Error: " + result.Error);
		}
	}

	public void Invoke(object args = null)
	{

		if (args != null)
		{
			_cargs = (LoginViewController.LoginWithFacebookCommandArgs)args;
		}

		InitDelegate initDelegate = () =>
		{
			var permissions = new[] { "email" };
			FB.LogInWithReadPermissions(permissions, OnFacebookLoginResult);
		};

		FB.Init("YOUR_FACEBOOK_APP_ID", true, true, true, false, true, null, null, initDelegate);
	}
}
