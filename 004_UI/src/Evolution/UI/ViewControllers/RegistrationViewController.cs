/*
 * Collects registration form input from UI events and submits it to the user authorization web
 * service by either a standard or a Facebook flow. Text-change handlers write the fields, and
 * OnSubmit picks the flow from RegistrationMethod. The standard flow validates locally, shows one
 * popup per failed check, and registers only when every check passes. The Facebook flow checks the
 * username, runs a command and derives a password from the returned id. Both flows end in one
 * response handler, and Start must run before any submit because it fetches localization and the
 * success command.
 */
using System;
using System.Collections.Generic;
using Evolution.Interfaces;
using Evolution.UI.Popup;
using Evolution.Web;
using Evolution.Webservice;
using Evolution.Webservice.Enums;
using Evolution.Webservice.Interfaces;
using UnityEngine;

namespace Evolution.UI.ViewControllers
{
    public class RegistrationViewController : MonoBehaviour
    {
        private ILocalization _localization;

        /// <summary>
        /// Resolved by name in Start. It may be absent, which the success path checks before
        /// invoking it.
        /// </summary>
        private ICommand _onSuccessfullyRegisteredCommand;
        /// <summary>
        /// No handler here updates it, so it keeps its inspector or default value. Only the
        /// Facebook flow sends it.
        /// </summary>
        public string Country = "";
        /// <summary>
        /// Filled by OnZipcodeChanged, so it holds the entered zip code, which both flows send.
        /// </summary>
        [HideInInspector] public string CountryCode;
        [HideInInspector] public string Email = "";

        [HideInInspector] public string Password = "";

        [HideInInspector] public string PasswordValidation = "";
        /// <summary>
        /// Chooses the flow in OnSubmit; any value other than Standard or Facebook makes submit
        /// throw.
        /// </summary>
        public AuthentificationMethod RegistrationMethod = AuthentificationMethod.Standard;

        [HideInInspector] public string UserName = "";

        #region MonoBehaviourMethods

        private void Start()
        {
            _onSuccessfullyRegisteredCommand = ServiceContainer.Instance.GetService<ICommand>("OnSuccessfullyRegistered");
            _localization = ServiceContainer.Instance.GetService<ILocalization>();
        }

        #endregion

        #region LinkedInMethods

        /// <summary>
        /// Each of these handlers only stores the latest text; nothing is validated until submit.
        /// </summary>
        public void OnUsernameChanged(string name)
        {
            UserName = name;
        }

        public void OnEmailChanged(string email)
        {
            Email = email;
        }

        public void OnPasswordChanged(string password)
        {
            Password = password;
        }

        public void OnPasswordVerificationChanged(string password)
        {
            PasswordValidation = password;
        }

        public void OnZipcodeChanged(string zipcode)
        {
            CountryCode = zipcode;
        }

        public void OnSubmit()
        {
            switch (RegistrationMethod)
            {
                case AuthentificationMethod.Standard:
                    OnStandardRegistration();
                    break;
                case AuthentificationMethod.Facebook:
                    OnFacebookRegistration();
                    break;
                default:
                    // Any enum value without a flow raises an exception instead of silently doing
                    // nothing.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        #region StandardRegistration

        public void OnStandardRegistration()
        {
            // The result is a set of combinable flags, so several problems can be reported at
            // once; each check below tests one bit.
            Validation validation = AccountCreator.GetValidationCode(UserName, Email, Password, PasswordValidation);

            // The checks are independent ifs, not else-ifs. A username problem and an email
            // problem together queue two separate popups.
            if ((validation & Validation.InvalidUsername) == Validation.InvalidUsername)
            {
                var titledYesPopup = new Dictionary<PopupElements, string>
                {
                    {PopupElements.Title, _localization.GetText("InvalidUsername")},
                    {PopupElements.Description, _localization.GetText("SpecialCharactersNotAllowed")},
                    {PopupElements.Yes, _localization.GetText("Ok")}
                };

                PopupRequest.Send(PopupPriority.Normal,
                    PopupFactory.Instance.Create(titledYesPopup, PopupElements.YesWithTitleAndDesc, null), false);
            }

            if ((validation & Validation.InvalidEmail) == Validation.InvalidEmail)
            {
                var titledYesPopup = new Dictionary<PopupElements, string>
                {
                    {PopupElements.Title, _localization.GetText("InvalidMail")},
                    {PopupElements.Description, _localization.GetText("EnterValidMail")},
                    {PopupElements.Yes, _localization.GetText("Ok")}
                };

                PopupRequest.Send(PopupPriority.Normal,
                    PopupFactory.Instance.Create(titledYesPopup, PopupElements.YesWithTitleAndDesc, null), false);
            }

            if ((validation & Validation.EmptyPassword) == Validation.EmptyPassword)
            {
                var titledYesPopup = new Dictionary<PopupElements, string>
                {
                    {PopupElements.Title, _localization.GetText("InvalidPassword")},
                    {PopupElements.Description, _localization.GetText("PasswordShouldNotBeEmpty")},
                    {PopupElements.Yes, _localization.GetText("Ok")}
                };

                PopupRequest.Send(PopupPriority.Normal,
                    PopupFactory.Instance.Create(titledYesPopup, PopupElements.YesWithTitleAndDesc, null), false);
            }

            if ((validation & Validation.PasswordsDontMatch) == Validation.PasswordsDontMatch)
            {
                var titledYesPopup = new Dictionary<PopupElements, string>
                {
                    {PopupElements.Title, _localization.GetText("InvalidPassword")},
                    {PopupElements.Description, _localization.GetText("PasswordsDontMatch")},
                    {PopupElements.Yes, _localization.GetText("Ok")}
                };

                PopupRequest.Send(PopupPriority.Normal,
                    PopupFactory.Instance.Create(titledYesPopup, PopupElements.YesWithTitleAndDesc, null), false);
            }

            // Only a result with no flags set reaches the server. If any check above failed, the
            // method ends here without a request.
            if (validation == Validation.Valid)
            {
                var userAuthorization = WebserviceLocator.Instance.GetService<IUserAuthorization>();
                // Without the service nothing is sent and no loading popup is shown, only an error
                // log.
                if (userAuthorization == null)
                {
                    Debug.LogError("Unable to get service UserAuthorization");
                    return;
                }

                // The callback below captures this popup and kills it when the response comes
                // back.
                var loadingPopup = PopupFactory.Instance.CreateLoadingPopup(_localization.GetText("PleaseWait"));
                PopupRequest.Send(PopupPriority.Normal, loadingPopup, false);

                // Arguments are the username, password, email, the system language as its
                // SystemLanguage enum name (such as English), and the entered zip code.
                userAuthorization.RegisterUser(
                    UserName,
                    Password,
                    Email,
                    Application.systemLanguage.ToString(),
                    CountryCode,
                    registrationResponse =>
                    {
                        // The method is recorded for every response, failures included, before the
                        // loading popup closes.
                        PlayerPrefs.SetInt("AuthorizationMethod", (int) AuthentificationMethod.Standard);

                        loadingPopup.Kill(null);
                        OnRegistrationResponseReceived(registrationResponse);
                    });
            }
        }

        #endregion

        #region FacebookRegistration

        private void OnFacebookRegistration()
        {
            // Only the username is checked here; this flow does not read the email or password
            // fields.
            if (!AccountCreator.IsValidUsername(UserName))
            {
                var titledYesPopup = new Dictionary<PopupElements, string>
                {
                    {PopupElements.Title, _localization.GetText("InvalidUsername")},
                    {PopupElements.Description, _localization.GetText("SpecialCharactersNotAllowed")},
                    {PopupElements.Yes, _localization.GetText("Ok")}
                };

                PopupRequest.Send(PopupPriority.Normal,
                    PopupFactory.Instance.Create(titledYesPopup, PopupElements.YesWithTitleAndDesc, null), false);
            }
            else
            {
                ICommand connectWithFacebookCommand =
                    ServiceContainer.Instance.GetService<ICommand>("RegisterWithFacebookCommand");
                // The command is handed OnFacebookDataReceived as an Action, which receives a
                // dictionary of Facebook result fields.
                connectWithFacebookCommand.Invoke(new Action<IDictionary<string, object>>(OnFacebookDataReceived));
            }
        }

        private void OnFacebookDataReceived(IDictionary<string, object> resultDict)
        {
            // Indexing throws KeyNotFoundException if the result has no id entry.
            var userID = resultDict["id"];

            //generate md5 hash for id for password
            string passwordID = userID + "YOUR_HASH_SALT";

            // The id is joined with a fixed suffix, ASCII-encoded and MD5-hashed, so the same id
            // always yields the same derived password.
            var textArr = System.Text.Encoding.ASCII.GetBytes(passwordID);
            textArr = new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(textArr);
            // BitConverter gives upper-case byte pairs joined by dashes, such as "A1-0F-...".
            // Removing the dashes and lowercasing turns the 16-byte digest into a 32-character hex
            // string.
            var hashString = BitConverter.ToString(textArr).Replace("-", "").ToLower();

            var userAuthorization = WebserviceLocator.Instance.GetService<IUserAuthorization>();
            if (userAuthorization == null)
            {
                Debug.LogError("Unable to get service UserAuthorization");
                return;
            }

            // Stored before the request, so it is set even if registration then fails. Unlike the
            // standard flow, this flow shows no loading popup.
            PlayerPrefs.SetInt("AuthorizationMethod", (int) AuthentificationMethod.Facebook);

            // This call passes the username, the derived password, Country and the zip code; it
            // has no email or language argument.
            userAuthorization.RegisterUser(UserName,
                hashString, Country,
                CountryCode, OnRegistrationResponseReceived);
        }

        #endregion

        /// <summary>
        /// Shared by both flows. Any response value not listed below is ignored and shows no popup.
        /// </summary>
        private void OnRegistrationResponseReceived(RegistrationResponse registrationResponse)
        {
            switch (registrationResponse)
            {
                case RegistrationResponse.Success:
                    Debug.Log("Successfully registered");

                    // The username and the Password field are written to PlayerPrefs, and Save
                    // flushes them to storage.
                    PlayerPrefs.SetString("Email", UserName);
                    PlayerPrefs.SetString("Password", Password);
                    PlayerPrefs.Save();

                    // The success command is optional; when Start found none, success only logs
                    // and saves.
                    if (_onSuccessfullyRegisteredCommand != null)
                        _onSuccessfullyRegisteredCommand.Invoke(null);
                    break;

                // Title and description use the same localized key here.
                case RegistrationResponse.Username_Already_In_Use:
                {
                    var titledYesPopup = new Dictionary<PopupElements, string>
                    {
                        {PopupElements.Title, _localization.GetText("NameAlreadyTaken")},
                        {PopupElements.Description, _localization.GetText("NameAlreadyTaken")},
                        {PopupElements.Yes, _localization.GetText("Ok")}
                    };

                    PopupRequest.Send(PopupPriority.Normal,
                        PopupFactory.Instance.Create(titledYesPopup, PopupElements.YesWithTitleAndDesc, null), false);
                }
                    break;
                case RegistrationResponse.Email_Already_In_Use:
                {
                    var titledYesPopup = new Dictionary<PopupElements, string>
                    {
                        {PopupElements.Title, _localization.GetText("Error")},
                        {PopupElements.Description, _localization.GetText("EMailAlreadyTaken")},
                        {PopupElements.Yes, _localization.GetText("Ok")}
                    };

                    PopupRequest.Send(PopupPriority.Normal,
                        PopupFactory.Instance.Create(titledYesPopup, PopupElements.YesWithTitleAndDesc, null), false);
                }
                    break;
                case RegistrationResponse.Invalid:
                {
                    var titledYesPopup = new Dictionary<PopupElements, string>
                    {
                        {PopupElements.Title, _localization.GetText("Error")},
                        {PopupElements.Description, _localization.GetText("RegistrationFailed")},
                        {PopupElements.Yes, _localization.GetText("Ok")}
                    };

                    PopupRequest.Send(PopupPriority.Normal,
                        PopupFactory.Instance.Create(titledYesPopup, PopupElements.YesWithTitleAndDesc, null), false);
                }
                    break;
                // This popup has no title, so its layout is built from the Description and Yes
                // flags combined.
                case RegistrationResponse.Zipcode_Not_Found:
                {
                    var yesPopup = new Dictionary<PopupElements, string>
                    {
                        {PopupElements.Description, _localization.GetText("InvalidZipcode")},
                        {PopupElements.Yes, _localization.GetText("Ok")}
                    };

                    PopupRequest.Send(PopupPriority.Normal,
                        PopupFactory.Instance.Create(yesPopup, PopupElements.Description | PopupElements.Yes, null), false);
                }
                    break;
            }
        }
    }
}
