/*
 * Adds no members; it is a User under another type.
 */
namespace Evolution.Social
{
    public class UserRankElement 
        : User
    {
    }
}
