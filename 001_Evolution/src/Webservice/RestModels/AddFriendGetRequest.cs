/*
 * Request carrying only the friend's user id; SocialService sends it for both AddFriend and
 * RemoveFriend.
 */
namespace Evolution.Webservice.RestModels
{
    class AddFriendGetRequest
    {
        public int FriendId;
    }
}
