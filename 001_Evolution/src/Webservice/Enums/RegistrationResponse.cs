/*
 * Registration outcomes numbered 0 to 5. The underscored names are aliases, so
 * Email_Already_In_Use and UserAlreadyRegistered are both 2.
 */
namespace Evolution.Webservice.Enums
{
    public enum RegistrationResponse
    {
        Success = 0,
        NameAlreadyInUse = 1,
        UserAlreadyRegistered = 2,
        InvalidZipcode = 3,
        NewerVersionRequired = 4,
        Failed = 5,
        Username_Already_In_Use = NameAlreadyInUse,
        Email_Already_In_Use = UserAlreadyRegistered,
        Invalid = Failed,
        Zipcode_Not_Found = InvalidZipcode
    }
}
