/*
 * Account changes answered by callbacks: a password change reports a bool and a zipcode change
 * reports a ZipcodeChangeCode. A new password can also be sent to an email address.
 */
using System;
using Evolution.Social;
using Evolution.Webservice.Enums;

namespace Evolution.Interfaces
{
    public interface IUserService
    {
        void ChangePassword(string oldPassword, string newPassword, Action<bool> callback);
        void ChangeZipcode(string country, string zipCode, Action<ZipcodeChangeCode> callBack);
        void SendNewPassword(string email, Action<bool> callback = null);
    }
}
