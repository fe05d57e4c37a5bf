/*
 * Friend list operations: load and search users, add and remove friends with optional completion
 * callbacks, and check IsFriend synchronously.
 */
using Evolution.Social;

namespace Evolution.Interfaces
{
    public interface IFriendManager
    {
        void GetFriends(System.Action<User[]> callback = null);
        void FindFriends(string searchString, System.Action<User[]> callback);
        bool IsFriend(User user);
        void AddFriend(User user, System.Action callback = null);
        void RemoveFriend(User user, System.Action callback = null);
    }
}
