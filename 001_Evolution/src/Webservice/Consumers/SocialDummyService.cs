/*
 * Offline ISocialService that keeps friends in an in-memory list, seeded with six fixed users in
 * the constructor. Every method works on that list and invokes its callback synchronously before
 * returning, and no request reaches the manager. Callbacks are invoked without a null check, so
 * each caller must pass one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evolution.Social;
using Evolution.Webservice.Interfaces;

namespace Evolution.Webservice.Consumers
{
    public class SocialDummyService : WebConsumerBase,ISocialService
    {
        List<User> _users;

        public SocialDummyService(IWebserviceManager manager) : base(manager)
        {
            _users = new List<User>();
            _users.Add(new User{Name = "Alpha",UserId = 1});
            _users.Add(new User{Name = "Bravo", UserId = 2});
            _users.Add(new User{Name = "Charlie",UserId = 3});
            _users.Add(new User{Name = "Delta",UserId = 4});
            _users.Add(new User{Name="Echo", UserId = 5});
            _users.Add(new User{Name="Foxtrot",UserId = 6});
        }


        public void GetFriends(Action<User[]> callBack)
        {
            callBack(_users.ToArray());
        }

        /// <summary>
        /// Appends without checking for duplicates.
        /// </summary>
        public void AddFriend(User user, Action callBack)
        {
            _users.Add(user);
            callBack();
        }

        public void RemoveFriend(User user, Action callBack)
        {
            // Removes only the first element that List.Remove finds equal to user, and does
            // nothing if none matches.
            _users.Remove(user);
            callBack();
        }

        public void FindFriend(string seekString, Action<User[]> callBack)
        {
            // Case-sensitive substring match on Name: "ha" returns Alpha and Charlie, "Ha" returns
            // none, and "" returns every user.
            callBack(_users.FindAll(x=>x.Name.Contains(seekString)).ToArray());
        }
    }
}
