/*
 * Server-backed ISocialService. Each method serializes a small request, or sends an empty string
 * for GetFriends, and calls Consume with a fixed method name and haltOnError true. The reply
 * lambda checks the WSResponse code, then whether the status text parses as a
 * ChallengeUserResponseCode. Lookups deliver a User array decoded from response.data, or null when
 * either check fails. AddFriend and RemoveFriend invoke their parameterless callback on every
 * path, so callers learn that a reply arrived but not whether the change succeeded.
 */
using System;
using Evolution.Common;
using Evolution.Webservice.Enums;
using Evolution.Social;
using Evolution.Webservice.Interfaces;
using Evolution.Webservice.RestModels;
using Evolution.Web;
using Newtonsoft.Json;

namespace Evolution.Webservice.Consumers
{
    public class SocialService : WebConsumerBase, ISocialService
    {
        public SocialService(IWebserviceManager manager) : base(manager)
        {
        }

        #region Implementation of ISocialService

        public void GetFriends(Action<User[]> callBack)
        {

            // No request model is needed, so the data string is empty, and with WebserviceManager
            // the query ends in an empty jsonstring parameter.
            _manager.Consume("GetFriends", "",
                (json) =>
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);
                    if (response.code == StatusCode.OK)
                    {
                        // The status is checked against ChallengeUserResponseCode, the same enum
                        // every method in this class uses; the parsed value itself is never read.
                        ChallengeUserResponseCode parsedCode;
                        if (EnumX.TryParse<ChallengeUserResponseCode>(response.status,true,out parsedCode ))
                        {
                            // A JSON round trip turns response.data into GetFriendsGetResponse.
                            // Its Friends array is passed on as is, so it is null when the reply
                            // omits it.
                            var resData =
                                JsonConvert.DeserializeObject<GetFriendsGetResponse>(JsonConvert.SerializeObject(response.data));
                            if (callBack != null)
                                callBack(resData.Friends);
                        }
                        else
                        {
                            if (callBack != null)
                                callBack(null);
                        }
                    }
                    else
                    {
                        if (callBack != null)
                            callBack(null);
                    }
                }, true);
        }

        /// <summary>
        /// Only user.UserId is sent. user must not be null, because it is dereferenced before any
        /// request goes out.
        /// </summary>
        public void AddFriend(User user, Action callBack)
        {
            var payLoad = new AddFriendGetRequest
            {
                FriendId = user.UserId
            };

            _manager.Consume("AddFriend", JsonConvert.SerializeObject(payLoad),
                (json) =>
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);
                    if (response.code == StatusCode.OK)
                    {
                        ChallengeUserResponseCode parsedCode;
                        if (EnumX.TryParse<ChallengeUserResponseCode>(response.status,true,out parsedCode) )
                        {
                            if (callBack != null)
                                callBack();
                        }
                        else
                        {
                            if (callBack != null)
                                callBack();
                        }
                    }
                    else
                    {
                        if (callBack != null)
                            callBack();
                    }
                }, true);
        }

        public void RemoveFriend(User user, Action callBack)
        {
            // Reuses AddFriendGetRequest, so the server receives the same FriendId field, only
            // under the RemoveFriend method name.
            var payLoad = new AddFriendGetRequest
            {
                FriendId = user.UserId
            };

            _manager.Consume("RemoveFriend", JsonConvert.SerializeObject(payLoad),
                (json) =>
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);
                    if (response.code == StatusCode.OK)
                    {
                        ChallengeUserResponseCode parsedCode;
                        if (EnumX.TryParse<ChallengeUserResponseCode>(response.status,true,out parsedCode))
                        {
                            if (callBack != null)
                                callBack();
                        }
                        else
                        {
                            if (callBack != null)
                                callBack();
                        }
                    }
                    else
                    {
                        if (callBack != null)
                            callBack();
                    }
                }, true);
        }

        public void FindFriend(string seekString, Action<User[]> callBack)
        {
            // Newtonsoft writes the field under its exact name lookupString, so renaming the field
            // changes the request JSON.
            var data = new FindFriendGetRequest
            {
                lookupString = seekString
            };

            _manager.Consume("FindFriend", JsonConvert.SerializeObject(data),
                (json) =>
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);
                    if (response.code == StatusCode.OK)
                    {
                        ChallengeUserResponseCode parsedCode;
                        if (EnumX.TryParse<ChallengeUserResponseCode>(response.status,true,out parsedCode))
                        {
                            var resData =
                                JsonConvert.DeserializeObject<GetFriendsGetResponse>(JsonConvert.SerializeObject(response.data));
                            if (callBack != null)
                                callBack(resData.Friends);
                        }
                        else
                        {
                            if (callBack != null)
                                callBack(null);
                        }
                    }
                    else
                    {
                        if (callBack != null)
                            callBack(null);
                    }
                }, true);
        }

        #endregion
    }
}
