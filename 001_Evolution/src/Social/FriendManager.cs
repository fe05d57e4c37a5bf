/*
 * Keeps a lazily loaded cache of the current user's friends on top of ISocialService. GetFriends
 * fills the cache on its first successful call and serves later calls from it. AddFriend and
 * RemoveFriend touch the cache only after the service confirms, and only if it is already loaded.
 * IsFriend and FindFriends read the cache, so until the first fetch returns, every user counts as
 * a non-friend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evolution.Common;
using Evolution.Interfaces;
using Evolution.Webservice.Interfaces;

namespace Evolution.Social
{
    public class FriendManager : IFriendManager
    {
        private readonly ISocialService _service;
        private List<User> _friends;

        public FriendManager(ISocialService service)
        {
            this._service = service;
        }

        /// <summary>
        /// Fetch friends from webservice
        /// </summary>
        /// <param name="callback">Called when this operation is finished</param>
        public void GetFriends(Action<User[]> callback = null)
        {
            // Just return cached data
            if (_friends != null)
            {
                if (callback != null) callback(_friends.ToArray());
                return;
            }

            _service.GetFriends(users =>
            {
                // A null answer leaves the cache empty, so the next call asks the service again;
                // the callback receives the service's array itself.
                _friends = users != null ? users.ToList() : null;

                if (callback != null) callback(users);
            });
        }

        /// <summary>
        /// Finds friends matching the search string
        /// </summary>
        /// <returns>The friends.</returns>
        /// <param name="searchString">Search string.</param>
        public void FindFriends(string searchString, Action<User[]> callback)
        {
            //Get all users matching search first
            _service.FindFriend(searchString, friendArray =>
            {
                //Remove those we are already friends with
                var nonFriends = friendArray.FindAll(IsNotFriend);
                // Each search result is checked against the cache through IsNotFriend, and a null
                // result from FindAll passes null to the callback.
                callback(nonFriends?.ToArray());
            });
        }

        public bool IsFriend(User user)
        {
            try
            {
                if (_friends == null)
                {
                    // This starts a fetch without a callback and answers false at once; the answer
                    // becomes correct only once the cache has arrived.
                    GetFriends();
                    return false;
                }
                // Matching goes through User.Equals, so any user with the same UserId counts as a
                // friend.
                var userMatch = this._friends.Find(x => x.Equals(user));

                if (userMatch != null)
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
            
            return false;
        }

        public void AddFriend(User user, Action callback = null)
        {
            _service.AddFriend(user, () =>
            {
                if (_friends != null) _friends.Add(user);
                if (callback != null) callback();
            });
        }

        public void RemoveFriend(User user, Action callback = null)
        {
            _service.RemoveFriend(user, () =>
            {
                // List.Remove uses User's IEquatable Equals, so it drops the first cached entry
                // with the same UserId.
                if (_friends != null) _friends.Remove(user);
                if (callback != null) callback();
            });
        }

        private bool IsNotFriend(User user)
        {
            return !IsFriend(user);
        }
    }
}
