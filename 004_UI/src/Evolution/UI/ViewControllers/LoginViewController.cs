/*
 * Drives the login screen for both email/password and Facebook sign-in. Update copies the input
 * fields into Email and Password every frame. OnSubmit validates them locally, shows one popup per
 * failed check, and calls the authorization service behind a loading popup only when validation is
 * fully Ok. Both login paths end in OnLoginResponseReceived, which stores credentials and runs the
 * success command, shows a failure popup, or, after a Facebook attempt with no player, runs a
 * separate command. Commands are resolved by name in Start.
 */
using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using System;
using System.Collections.Generic;
using Evolution.Common;
using Evolution.UI.Popup;
using Evolution.Web;
using Evolution.Webservice;
using Evolution.Webservice.Enums;
using Evolution.Webservice.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Evolution.UI.ViewControllers
{
    public class LoginViewController : MonoBehaviour
    {
        /// <summary>
        /// Passed to the Facebook login command so that it can report the hash and the login
        /// response back to this controller.
        /// </summary>
        public class LoginWithFacebookCommandArgs
        {
            public Action<string,LoginResponse> OnLoginResponseRecieved;
        }
        /// <summary>
        /// Hidden in the inspector because Update overwrites it every frame from EmailInput.
        /// </summary>
        [HideInInspector]
        public string Email;
        public InputField EmailInput;
        [HideInInspector]
        public string Password;
        public InputField PasswordInput;
        private ILocalization _localization;
        public ICommand PlayerNotFoundCommand;
        public ICommand RegisterClickedCommand;
        public ICommand SuccessfullyLoggedInCommand;
        /// <summary>
        /// Set when a Facebook login starts and cleared only in the PlayerNotFound branch of
        /// OnLoginResponseReceived.
        /// </summary>
        private bool _tryingFacebookLogin = false;

        private void Start()
        {
            _localization = ServiceLocator.Instance.GetService<ILocalization>();
            // Commands are fetched by registration name, so the locator must have them registered
            // under these exact strings before Start runs.
            PlayerNotFoundCommand = ServiceLocator.Instance.GetService<ICommand>("PlayerNotFoundCommand");
            SuccessfullyLoggedInCommand = ServiceLocator.Instance.GetService<ICommand>("SuccessfullyLoggedInCommand");
            RegisterClickedCommand = ServiceLocator.Instance.GetService<ICommand>("RegisterClickedCommand");
        }

        /// <summary>
        /// Reading the fields every frame keeps Email and Password current for OnSubmit without
        /// change callbacks. A hash written into Email by the Facebook path is used within the same
        /// call, before the next Update replaces it.
        /// </summary>
        private void Update()
        {
            Email = EmailInput.text;
            Password = PasswordInput.text;
        }

        public void OnSubmit()
        {
            // The validation code is a set of flags, so a bad address and a bad password can both
            // be reported, each with its own popup.
            Web.Validation validationCode = AccountCreator.GetValidationCode(Email, Password);

            if ((validationCode & Validation.InvalidMail) == Validation.InvalidMail)
            {
                var dic = new Dictionary<PopupElements, string>();
                dic.Add(PopupElements.Title, _localization.GetText("InvalidUsername"));
                dic.Add(PopupElements.Description, _localization.GetText("EnterValidUsername"));
                dic.Add(PopupElements.Yes, _localization.GetText("Ok"));
                var popup = PopupFactory.Instance.Create(dic, PopupElements.YesWithTitleAndDesc);
                PopupRequest.Send(PopupPriority.Normal, popup);
            }

            if ((validationCode & Validation.InvalidPassword) == Validation.InvalidPassword)
            {
                var dic = new Dictionary<PopupElements, string>();
                dic.Add(PopupElements.Title, _localization.GetText("InvalidPassword"));
                dic.Add(PopupElements.Description, _localization.GetText("EnterValidPassword"));
                dic.Add(PopupElements.Yes, _localization.GetText("Ok"));
                var popup = PopupFactory.Instance.Create(dic, PopupElements.YesWithTitleAndDesc);
                PopupRequest.Send(PopupPriority.Normal, popup);
            }
            
            // Only a code with no flags set proceeds; any failed check skips the network call.
            if (validationCode == Validation.Ok)
            {
                var userService = WebserviceLocator.Instance.GetService<IUserAuthorization>();
                if (userService == null)
                {
                    Debug.LogError("Unable to get UserAuthorization service!");
                    return;
                }
                var loadingPopup = PopupFactory.Instance.CreateLoadingPopup(_localization.GetText("PleaseWait"));
                PopupRequest.Send(PopupPriority.Normal, loadingPopup);
                userService.Login(Email, Password, loginResponse =>
                {
                    // Standard login is recorded as the method before the response is handled,
                    // whatever its result.
                    PlayerPrefs.SetInt("AuthorizationMethod", (int) AuthentificationMethod.Standard);
                    loadingPopup.Kill(null);
                    OnLoginResponseReceived(loginResponse);
                });
            }
        }

        private void OnLoginResponseReceived(LoginResponse loginResponse)
        {
            switch (loginResponse)
            {
                // On success, the credentials are written to PlayerPrefs and saved immediately,
                // before the success command runs.
                case LoginResponse.Success:
                    PlayerPrefs.SetString("Email", Email);
                    PlayerPrefs.SetString("Password", Password);
                    PlayerPrefs.Save();
                    SuccessfullyLoggedInCommand.Invoke();
                    break;
                case LoginResponse.Failed:
                    {
                        var dic = new Dictionary<PopupElements, string>();
                        dic.Add(PopupElements.Title, _localization.GetText("LoginFailed"));
                        dic.Add(PopupElements.Description, _localization.GetText("UsernameOrPasswordWrong"));
                        dic.Add(PopupElements.Yes, _localization.GetText("Ok"));
                        var popup = PopupFactory.Instance.Create(dic, PopupElements.YesWithTitleAndDesc);
                        PopupRequest.Send(PopupPriority.Normal, popup);
                    }

                    break;
                // For a Facebook attempt, a dedicated command takes over and the flag is reset; a
                // standard login gets the same popup as Failed.
                case LoginResponse.PlayerNotFound:
                    if (_tryingFacebookLogin)
                    {
                        ServiceLocator.Instance.GetService<ICommand>("FacebookLoginSuccessButNoPlayerFoundCommand").Invoke();
                        _tryingFacebookLogin = false;
                    }
                    else
                    {
                        var dic = new Dictionary<PopupElements, string>();
                        dic.Add(PopupElements.Title, _localization.GetText("LoginFailed"));
                        dic.Add(PopupElements.Description, _localization.GetText("UsernameOrPasswordWrong"));
                        dic.Add(PopupElements.Yes, _localization.GetText("Ok"));
                        var popup = PopupFactory.Instance.Create(dic, PopupElements.YesWithTitleAndDesc);
                        PopupRequest.Send(PopupPriority.Normal, popup);
                    }
                    
                    
                    break;
                // Any other enum value throws, so each new LoginResponse member needs its own case
                // here.
                default:
                    throw new ArgumentOutOfRangeException("loginResponse");
            }
        }

        public void LoginWithFacebookClicked()
        {
            _tryingFacebookLogin = true;
            ServiceLocator.Instance.GetService<ICommand>("OnLoginWithFacebookClickedCommand").Invoke(new LoginWithFacebookCommandArgs()
            {
                OnLoginResponseRecieved = OnFacebookLoginResponseReceived
            });
        }

        /// <summary>
        /// The hash replaces Email, so on success it is stored under the Email key together with
        /// the current Password field.
        /// </summary>
        private void OnFacebookLoginResponseReceived(string hash, LoginResponse loginResponse)
        {
            Email = hash;
            PlayerPrefs.SetInt("AuthorizationMethod", (int) AuthentificationMethod.Facebook);
            OnLoginResponseReceived(loginResponse);
        }

        /// <summary>
        /// Shows a title-only popup: the flags combine Title and Yes instead of using the
        /// YesWithTitleAndDesc layout of the other popups.
        /// </summary>
        public void OnForgotPassword()
        {
            var dic = new Dictionary<PopupElements, string>();
            dic.Add(PopupElements.Title, _localization.GetText("FeatureNotAvailableYet"));
            dic.Add(PopupElements.Yes, _localization.GetText("Ok"));
            var popup = PopupFactory.Instance.Create(dic, PopupElements.Title | PopupElements.Yes);
            PopupRequest.Send(PopupPriority.Normal, popup);
        }

        public void OnRegister()
        {
            RegisterClickedCommand.Invoke();
        }
    }
}
