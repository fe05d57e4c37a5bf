/*
 * Login method choices: Standard or Facebook.
 */
namespace Evolution.Webservice.Enums
{
    public enum AuthentificationMethod
    {
        Standard,
        Facebook
    }
}
