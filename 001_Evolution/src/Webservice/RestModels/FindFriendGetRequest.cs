/*
 * Search request; SocialService.FindFriend fills lookupString with the search text.
 */
namespace Evolution.Webservice.RestModels
{
    public class FindFriendGetRequest
    {
        public string lookupString;
    }
}
