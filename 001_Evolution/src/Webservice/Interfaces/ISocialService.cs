/*
 * Server calls for the friend list: fetch, add, remove and search users, each finishing through a
 * callback.
 */
using System;
using Evolution.Social;
using Evolution.Webservice.RestModels;

namespace Evolution.Webservice.Interfaces
{
    public interface ISocialService
    {
        void GetFriends(Action<User[]> callBack);
        void AddFriend(User user, Action callBack);
        void RemoveFriend(User user, Action callBack);
        void FindFriend(string seekString, Action<User[]> callBack);
    }
}
