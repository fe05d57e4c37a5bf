/*
 * Numeric web service result codes, a success alias, and bit flags for form validation.
 */
using System;
using Evolution.Interfaces;
using Evolution.EVODebug;
using UnityEngine;
namespace Evolution.Web
{
    /// <summary>
    /// The values are explicit and not contiguous. An unlisted server number still casts, but it
    /// matches no name.
    /// </summary>
    public enum StatusCode
    {
        OK = 0,
        PlayerNotLoggedInOrTimeout = 3,
        PlayerNotFound = 100,
        NameAlreadyTaken = 101,
        PlayerAlreadyRegistered = 102,
        InvalidZipcode = 110,
        NewerVersionRequired = 112,
        HarvestableNotExistent = 330,
        SessionTimeOut = 400
    }

    /// <summary>
    /// The ranking service's name for the success code.
    /// </summary>
    public static class WSCode
    {
        public const StatusCode FLAG_ERROR_NONE = StatusCode.OK;
    }

    [Flags]
    public enum Validation
    {
        /// <summary>
        /// Each failure is its own bit, starting at 2, so results combine: InvalidUsername |
        /// InvalidPassword is 10. Success is 0, so HasFlag(Success) is always true.
        /// </summary>
        Success = 0,
        InvalidUsername = 1 << 1,
        InvalidEmail = 1 << 2,
        InvalidPassword = 1 << 3,
        InvalidValidationPassword = 1 << 4,
        Ok = Success,
        Valid = Success,
        InvalidMail = InvalidUsername,
        EmptyPassword = InvalidPassword,
        PasswordsDontMatch = InvalidValidationPassword,
    }
}
