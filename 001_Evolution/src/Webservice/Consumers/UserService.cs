/*
 * Sends account changes for the logged-in player (password, country and zipcode) and
 * password-reset requests to the webservice. Each method serializes a request, passes it to the
 * manager and turns the WSResponse envelope into the callback's result.
 */
using System;
using Evolution.Interfaces;
using Evolution.Social;
using Evolution.Web;
using Evolution.Webservice.Enums;
using Evolution.Webservice.Interfaces;
using Evolution.Webservice.RestModels;
using Newtonsoft.Json;

namespace Evolution.Webservice.Consumers
{
    public class UserService : WebConsumerBase, IUserService
    {
        public UserService(IWebserviceManager manager) : base(manager) {}

        /// <summary>
        /// The callback gets true only when the envelope's status is "OK".
        /// </summary>
        public void ChangePassword(string oldPassword, string newPassword, Action<bool> callback)
        {
            var data = JsonConvert.SerializeObject(new ChangePasswordRequest(_manager.UserId, oldPassword, newPassword));
            _manager.Post("ChangePassword", data, json =>
            {
                var response = JsonConvert.DeserializeObject<WSResponse>(json);

                if (callback != null)
                    callback(response.status == "OK");
            }, true);
        }

        public void ChangeZipcode(string country, string zipCode, Action<ZipcodeChangeCode> callBack)
        {
            var data =
                JsonConvert.SerializeObject(
                    new ChangeZipcodeRequest(_manager.UserId, country, zipCode));

            _manager.Post("ChangeZipcode", data, json =>
            {
                try
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);

                    // The server's numeric code is cast straight to ZipcodeChangeCode, so the enum
                    // values have to match the server's codes.
                    var code = (ZipcodeChangeCode) response.code;

                    if (callBack != null)
                        callBack(code);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                    if (callBack != null) callBack(ZipcodeChangeCode.Invalid);
                }
            }, true);
        }

        /// <summary>
        /// The request carries only the email and no UserId, and it goes through Consume instead of
        /// Post.
        /// </summary>
        public void SendNewPassword(string email, Action<bool> callback = null)
        {
            var data = JsonConvert.SerializeObject(new SendNewPasswordRequest(email));

            _manager.Consume("SendNewPaswdLink", data, json =>
            {
                var response = JsonConvert.DeserializeObject<WSResponse>(json);
                if (response.status == "OK")
                {
                    if (callback != null)
                        callback(true);
                    return;
                }

                if (callback != null)
                    callback(false);
            }, true);
        }
    }
}
