/*
 * Login outcomes; Logged_in and Newer_version_required share the values 0 and 3.
 */
namespace Evolution.Webservice.Enums
{
    public enum LoginResponse
    {
        Success = 0,
        Failed = 1,
        PlayerNotFound = 2,
        NewerVersionRequired = 3,
        Logged_in = Success,
        Newer_version_required = NewerVersionRequired,
    }
}
