/*
 * Provides a popup that takes an email address and requests a new password for it. The input
 * field's change event keeps the stored address current. OnSubmit checks its format locally before
 * calling the user service, and a loading popup covers the request and is closed from the
 * callback. After that, failure shows an error popup and leaves this one open, while success
 * closes this popup and shows a confirmation.
 */
using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using System.Collections.Generic;
using Evolution.Common;
using Evolution.Interfaces;
using Evolution.UI.Popup;
using Evolution.Web;
using Evolution.Webservice;

namespace Evolution.UI.ViewControllers
{
    public class ForgotPasswordViewController : GenericPopup
    {
        /// <summary>
        /// Starts empty, so OnSubmit never passes null to the format check before the first change
        /// event arrives.
        /// </summary>
        private string _email = "";
        private ILocalization _localization;
        private IUserService _userService;

        /// <summary>
        /// Services are resolved in Awake, before any UI callback can reach OnSubmit.
        /// </summary>
        private void Awake()
        {
            _localization = ServiceLocator.Instance.GetService<ILocalization>();
            _userService = WebserviceLocator.Instance.GetService<IUserService>();
        }

        public void OnEmailAddressChanged(string email)
        {
            _email = email;
        }

        public void OnSubmit()
        {
            // An invalid address shows one OK popup and returns without contacting the service,
            // leaving this popup open for correction.
            if (!AccountCreator.IsValidEmail(_email))
            {
                var dic = new Dictionary<PopupElements, string>();
                dic.Add(PopupElements.Title, _localization.GetText("InvalidMail"));
                dic.Add(PopupElements.Description, _localization.GetText("EnterValidMail"));
                dic.Add(PopupElements.Yes, _localization.GetText("Ok"));
                var popup = PopupFactory.Instance.Create(dic, PopupElements.YesWithTitleAndDesc);
                PopupRequest.Send(PopupPriority.Normal, popup);
                return;
            }

            var loadingPopup = PopupFactory.Instance.CreateLoadingPopup(_localization.GetText("PleaseWait"));
            PopupRequest.Send(PopupPriority.Normal, loadingPopup);
           // The loading popup is killed first, so it is gone before any result popup is
           // requested.
           _userService.SendNewPassword(_email, wasSuccessful =>
           {
               loadingPopup.Kill(null);
               OnForgotPasswordResponseReceived(wasSuccessful);
           });

        }

        private void OnForgotPasswordResponseReceived(bool wasSuccessful)
        {
            if (!wasSuccessful)
            {
                var dic = new Dictionary<PopupElements, string>();
                dic.Add(PopupElements.Title, _localization.GetText("EmailNotFoundTitle"));
                dic.Add(PopupElements.Description, _localization.GetText("EmailNotFoundDesc"));
                dic.Add(PopupElements.Yes, _localization.GetText("Ok"));
                var popup = PopupFactory.Instance.Create(dic, PopupElements.YesWithTitleAndDesc);
                PopupRequest.Send(PopupPriority.Normal, popup);
            }
            else
            {

                // On success this popup closes itself before the confirmation is queued, so only
                // the confirmation remains; on failure it stays open for another try.
                Kill();
                var dic = new Dictionary<PopupElements, string>();
                dic.Add(PopupElements.Title, _localization.GetText("EmailSentTitle"));
                dic.Add(PopupElements.Description, _localization.GetText("EmailSentDesc"));
                dic.Add(PopupElements.Yes, _localization.GetText("Ok"));
                var popup = PopupFactory.Instance.Create(dic, PopupElements.YesWithTitleAndDesc);
                PopupRequest.Send(PopupPriority.Normal, popup);
            }
        }

        /// <summary>
        /// This is unfortunately needed because of how Unity's editor works.
        /// </summary>
        public void KillPopup()
        {
            Kill();
        }
    }
}
