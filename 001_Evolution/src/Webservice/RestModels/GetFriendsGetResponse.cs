/*
 * Reply model whose Friends array SocialService passes on from GetFriends and FindFriend.
 */
using Evolution.Social;

namespace Evolution.Webservice.RestModels
{
    public class GetFriendsGetResponse
    {
        public User[] Friends;

    }
}
