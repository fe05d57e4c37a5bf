/*
 * Ranking and statistics queries sent through the shared webservice manager, together with the
 * reply models that some of them parse. Each RankingService method builds a request object,
 * serializes it to JSON and passes it to Consume under a named endpoint. Most requests carry the
 * manager's current UserId. The reply handler parses a WSResponse envelope and checks its code or
 * its status. On success it turns the envelope's data back into JSON and parses that as the
 * method's result type. Results and failures both reach the caller through its callback: null
 * signals failure, except for a score update, which returns 0.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Evolution.Webservice.Consumers;
using Evolution.Webservice.RestModels;
using Evolution.Ranking.RestModel;
using Evolution.Social;
using Evolution.Webservice;
using Evolution.Web;
using Evolution.Webservice.CustomConverters;

using Newtonsoft.Json;

namespace Evolution.Ranking {
    /// <summary>
    /// The value type of GetRegionalStatsResponse.CategoryStats. It holds a MaxCorrect and a
    /// TotalCorrect count for one integer category key.
    /// </summary>
    public class CategoryStatsReponse {
        public int MaxCorrect;
        public int TotalCorrect;
    }

    /// <summary>
    /// The reply of GetRegionalStats. Each dictionary is read through
    /// DictionaryOrEmptyArrayConverter, using the same key and value types as its field. All but
    /// two of them map a string key to an int.
    /// </summary>
    [System.Serializable]
    public class GetRegionalStatsResponse
    {
        [JsonConverter(typeof(DictionaryOrEmptyArrayConverter<string, int>))]
        public Dictionary <string, int> MostWon;

        [JsonConverter(typeof(DictionaryOrEmptyArrayConverter<string, int>))]
        public Dictionary <string, int> MostLost;

        [JsonConverter(typeof(DictionaryOrEmptyArrayConverter<string, int>))]
        public Dictionary <string, int> MostDrawn;

        [JsonConverter(typeof(DictionaryOrEmptyArrayConverter<string, int>))]
        public Dictionary <string, int> MostMatches;

        /// <summary>
        /// The only string-keyed dictionary here whose values are full UserRankElement entries
        /// rather than counts.
        /// </summary>
        [JsonConverter(typeof(DictionaryOrEmptyArrayConverter<string, UserRankElement>))]
        public Dictionary <string, UserRankElement> TopPlayers;

        [JsonConverter(typeof(DictionaryOrEmptyArrayConverter<string, int>))]
        public Dictionary <string, int> TopDistricts;

        /// <summary>
        /// The only dictionary in this reply keyed by int rather than string.
        /// </summary>
        [JsonConverter(typeof(DictionaryOrEmptyArrayConverter<int, CategoryStatsReponse>))]
        public Dictionary <int, CategoryStatsReponse> CategoryStats;

        /// <summary>
        /// A parameterless constructor marked for Json.NET, which builds the object empty and then
        /// fills the public fields from the reply.
        /// </summary>
        [JsonConstructor]
        public GetRegionalStatsResponse() {}
    }

    /// <summary>
    /// A game name paired with a score. GetMinigameScoresResponse holds an array of these, and
    /// MiniGameHighscore extends this class.
    /// </summary>
    [Serializable]
    public class MinigameScore
    {
        public string Game;
        public int Score;
    }

    /// <summary>
    /// One entry in the list returned by GetMinigameRankingList. It adds Name, Rank and an
    /// InventoryJson string to the inherited Game and Score.
    /// </summary>
    [Serializable]
    public class MiniGameHighscore : MinigameScore
    {
        public string Name;
        public string InventoryJson;
        public int Rank;
    }

    /// <summary>
    /// The reply of GetMinigameScores, holding a Scores array for the user ID sent in the request.
    /// </summary>
    [Serializable]
    public class GetMinigameScoresResponse
    {
        public MinigameScore[] Scores;
    }

    /// <summary>
    /// Implements IRankingService and declares no fields of its own; the _manager used below comes
    /// from WebConsumerBase. The methods differ in how they judge success. Most compare wsresp.code
    /// with WSCode.FLAG_ERROR_NONE. GetMinigameRankingList requires both that and status "OK".
    /// GetFriendStats and the three map-stats methods test only status "OK" and wrap their parsing
    /// in try/catch.
    /// </summary>
    public class RankingService : WebConsumerBase, IRankingService
    {
        /// <summary>
        /// The manager is passed straight to the base constructor. All UserId reads and Consume
        /// calls below go through it.
        /// </summary>
        public RankingService(IWebserviceManager manager) : base(manager) {}
    
        /// <summary>
        /// Requests the current user's world rank. Count is fixed at 10 here, whereas
        /// GetWorldRankingList lets the caller choose it.
        /// </summary>
        public void GetWorldRank(Action<GetUserRankResponse> callback)
        {
    
            GetRankingListRequest reqData = new GetRankingListRequest
            {
                Count = 10,
                UserId = _manager.UserId
            };
    
            string json = JsonConvert.SerializeObject(reqData);
            _manager.Consume(
                    "getworldrank",
                    json,
                    (string response) => {
                        // The first pass parses only the envelope, so its code, status and data
                        // can be read before the result type is known.
                        WSResponse wsresp = JsonConvert.DeserializeObject<WSResponse>(response);
    
                        if (wsresp.code == WSCode.FLAG_ERROR_NONE)
                        {
                            // Data is serialized back to JSON so that Json.NET can parse it a
                            // second time as the concrete result type. Every handler in this class
                            // uses the same round trip.
                            string strRespData = JsonConvert.SerializeObject(wsresp.data);
                            GetUserRankResponse respData = JsonConvert.DeserializeObject<GetUserRankResponse>(strRespData);
                            // A null callback is allowed; in that case the reply is still parsed
                            // and then dropped.
                            if(callback != null) callback.Invoke(respData);
    
                        }
                        else
                        {
                            // Any code other than FLAG_ERROR_NONE produces null, so callers must
                            // treat null as a failed request.
                            if(callback != null) callback.Invoke(null);
                        }
    
                    }, true);
        }
    
        /// <summary>
        /// Sends the zipcode and the user ID to getstaterank. GetDistrictRank builds an identical
        /// request body but sends it to a different endpoint.
        /// </summary>
        public void GetStateRank(string zipcode, Action<GetStateRankResponse> callback)
        {
            GetRankingByZipcodeRequest requ = new GetRankingByZipcodeRequest
            {
                UserId = _manager.UserId,
                Zipcode = zipcode
            };
    
            string json = JsonConvert.SerializeObject(requ);
            _manager.Consume(
                "getstaterank",
                json,
                (string response) => {
                    WSResponse wsresp = JsonConvert.DeserializeObject<WSResponse>(response);
    
                    // Nothing in this handler catches exceptions, so a reply that fails to parse
                    // does not become a null callback. The same holds for the other code-checked
                    // methods.
                    if (wsresp.code == WSCode.FLAG_ERROR_NONE){
                        string strRespData = JsonConvert.SerializeObject(wsresp.data);
                        GetStateRankResponse respData = JsonConvert.DeserializeObject<GetStateRankResponse>(strRespData);
                        if(callback != null) callback.Invoke(respData);
    
                    }else
                    {
                        if(callback != null) callback.Invoke(null);
                    }
    
            }, true);
        }
    
        /// <summary>
        /// Uses the same request shape as GetStateRank; only the endpoint name, getrankbyzipcode,
        /// and the result type differ.
        /// </summary>
        public void GetDistrictRank(string zipcode, Action<GetDistrictRankResponse> callback)
        {
            GetRankingByZipcodeRequest request = new GetRankingByZipcodeRequest
            {
                UserId = _manager.UserId,
                Zipcode = zipcode
            };
    
            string json = JsonConvert.SerializeObject(request);
            _manager.Consume(
                "getrankbyzipcode",
                json,
                (string response) =>
            {
                WSResponse wsresp = JsonConvert.DeserializeObject<WSResponse>(response);
    
                if (wsresp.code == WSCode.FLAG_ERROR_NONE)
                {
                    string strRespData = JsonConvert.SerializeObject(wsresp.data);
                    var respData = JsonConvert.DeserializeObject<GetDistrictRankResponse>(strRespData);
                    if (callback != null) callback.Invoke(respData);
    
                }
                else
                {
                    if (callback != null) callback.Invoke(null);
                }
    
            }, true);
        }
    
        /// <summary>
        /// Fetches the top of the world list. Count is passed unchecked, so a zero or negative
        /// value is serialized as given.
        /// </summary>
        public void GetWorldRankingList(int count, Action<UserRankElement[]> callback)
        {
            GetRankingListRequest reqData = new GetRankingListRequest
            {
                Count = count,
                UserId = _manager.UserId
            };
    
            string json = JsonConvert.SerializeObject(reqData);
            _manager.Consume(
                  "getworldrankinglist",
                  json,
                  (string response) => {
                      WSResponse wsresp = JsonConvert.DeserializeObject<WSResponse>(response);
    
                      if (wsresp.code == WSCode.FLAG_ERROR_NONE)
                      {
                          string strRespData = JsonConvert.SerializeObject(wsresp.data);
                          // The data is parsed as a bare array rather than as a wrapping response
                          // object, so the result can be indexed directly.
                          UserRankElement[] respData = JsonConvert.DeserializeObject<UserRankElement[]>(strRespData);
                          if (callback != null) callback.Invoke(respData);
    
                      }
                      else
                      {
                          if (callback != null) callback.Invoke(null);
                      }
    
                  }, true);
        }
    
        /// <summary>
        /// Builds GetRankingStateListRequest through its constructor, passing user ID, zipcode and
        /// count in that order. The order differs from this method's own parameters, where count
        /// comes first.
        /// </summary>
        public void GetStateRankingList(int count, string zipcode, Action<GetRankingStateListResponse> callback)
        {
            GetRankingStateListRequest request = new GetRankingStateListRequest(_manager.UserId,
                                                                                zipcode,
                                                                                count);
    
            string json = JsonConvert.SerializeObject(request);
            _manager.Consume(
                "getstaterankinglist",
                json,
                (string response) =>
            {
                WSResponse wsresp = JsonConvert.DeserializeObject<WSResponse>(response);
    
                if (wsresp.code == WSCode.FLAG_ERROR_NONE)
                {
                    string strRespData = JsonConvert.SerializeObject(wsresp.data);
                    GetRankingStateListResponse respData = JsonConvert.DeserializeObject<GetRankingStateListResponse>(strRespData);
                    if (callback != null) callback.Invoke(respData);
    
                }
                else
                {
                    if (callback != null) callback.Invoke(null);
                }
    
            }, true);
        }

        /// <summary>
        /// Reuses GetRankingStateListRequest, so the city list takes the same request body as the
        /// state list. Only the endpoint and the result type change.
        /// </summary>
        public void GetCityRankingList(int count, string zipcode, Action<GetRankingListByCityResponse> callback)
        {
            GetRankingStateListRequest request = new GetRankingStateListRequest(_manager.UserId,
                zipcode,
                count);

            string json = JsonConvert.SerializeObject(request);
            _manager.Consume(
                "getcityrankinglist",
                json,
                (string response) =>
                {
                    WSResponse wsresp = JsonConvert.DeserializeObject<WSResponse>(response);

                    if (wsresp.code == WSCode.FLAG_ERROR_NONE)
                    {
                        string strRespData = JsonConvert.SerializeObject(wsresp.data);
                        GetRankingListByCityResponse respData = JsonConvert.DeserializeObject<GetRankingListByCityResponse>(strRespData);
                        if (callback != null) callback.Invoke(respData);

                    }
                    else
                    {
                        if (callback != null) callback.Invoke(null);
                    }

                }, true);
        }

        /// <summary>
        /// Reports a minigame score for the current user and returns the rank taken from the
        /// reply's MyRank.
        /// </summary>
        public void UpdateMinigameScore(int score, string game, Action<int> callBack)
        {
            UpdateScoreGetRequest requ = new UpdateScoreGetRequest
            {
                Score = score,
                UserId = _manager.UserId,
                Game = game
            };

            var json = JsonConvert.SerializeObject(requ);
            _manager.Consume(
                  "updateScore",
                  json,
                  (string response) => {
                      WSResponse wsresp = JsonConvert.DeserializeObject<WSResponse>(response);

                      // The data is parsed before the code is checked. Because the ternary below
                      // reads MyRank only when the code is FLAG_ERROR_NONE, respData is never
                      // dereferenced on a failed reply.
                      string strRespData = JsonConvert.SerializeObject(wsresp.data);
                      GetUserRankResponse respData = JsonConvert.DeserializeObject<GetUserRankResponse>(strRespData);
                      // A refused update answers rank 0, as ranks start at 1.
                      if (callBack != null) callBack.Invoke(wsresp.code == WSCode.FLAG_ERROR_NONE ? respData.MyRank : 0);
                  }, true);
        }

        /// <summary>
        /// Loads the high-score list for one game. The request carries only the game name and no
        /// user ID.
        /// </summary>
        public void GetMinigameRankingList(string game, Action<MiniGameHighscore[]> callback)
        {
            GetMiniGameHighscoresRequest request = new GetMiniGameHighscoresRequest(game);

            string json = JsonConvert.SerializeObject(request);
            _manager.Consume(
                           "GetMiniGameHighscores",
                           json,
                (string response) =>
           {
               WSResponse wsresp = JsonConvert.DeserializeObject<WSResponse>(response);

               if (wsresp.code == WSCode.FLAG_ERROR_NONE)
               {
                   // This endpoint must pass two checks, FLAG_ERROR_NONE and status "OK"; failing
                   // either one returns null through the separate branches.
                   if (wsresp.status == "OK")
                   {
                       string strRespData = JsonConvert.SerializeObject(wsresp.data);

                       MiniGameHighscore[] respData = JsonConvert.DeserializeObject<MiniGameHighscore[]>(strRespData);
                       if (callback != null) callback.Invoke(respData);
                   }
                   else
                   {
                       if (callback != null) callback.Invoke(null);
                   }
               }
               else
               {
                   if (callback != null) callback.Invoke(null);
               }

           }, true);
        }

        /// <summary>
        /// Reuses UpdateScoreGetRequest with only UserId set, leaving Score and Game unset.
        /// </summary>
        public void GetMinigameScores(Action<GetMinigameScoresResponse> callBack)
        {
            UpdateScoreGetRequest requ = new UpdateScoreGetRequest
            {
                UserId = _manager.UserId
            };

            string json = JsonConvert.SerializeObject(requ);
            _manager.Consume(
                            "getUserScores",
                            json,
                            (string response) => {
                                WSResponse wsresp = JsonConvert.DeserializeObject<WSResponse>(response);

                                // Unlike the other handlers, this one checks for failure first and
                                // returns early, so the success path below needs no else branch.
                                if (wsresp.code != WSCode.FLAG_ERROR_NONE)
                                {
                                    if (callBack != null) callBack.Invoke(null);
                                    return;
                                }

                                string strRespData = JsonConvert.SerializeObject(wsresp.data);

                                GetMinigameScoresResponse respData = JsonConvert.DeserializeObject<GetMinigameScoresResponse>(strRespData);
                                if (callBack != null) callBack.Invoke(respData);

                            }, true);
        }

        /// <summary>
        /// This method takes federalState before amount, but the GetRegionalStatsRequest
        /// constructor takes amount first. Swapping the arguments at this call would not compile,
        /// because the types differ.
        /// </summary>
        public void GetRegionalStats(string federalState, int amount, Action<GetRegionalStatsResponse> callback)
        {
            GetRegionalStatsRequest request = new GetRegionalStatsRequest(amount,federalState);
            string json = JsonConvert.SerializeObject(request);
            _manager.Consume("GetRegionalStats",
                             json,
                (string response) =>
            {
                WSResponse wsresp = JsonConvert.DeserializeObject<WSResponse>(response);

                if (wsresp.code == WSCode.FLAG_ERROR_NONE)
                {
                    string strRespData = JsonConvert.SerializeObject(wsresp.data);
                    GetRegionalStatsResponse respData = JsonConvert.DeserializeObject<GetRegionalStatsResponse>(strRespData);
                    if (callback != null) callback.Invoke(respData);
                }
                else
                {
                    if (callback != null) callback.Invoke(null);
                }

            }, true);
        }

        /// <summary>
        /// Loads StatsVersusUser entries from getPvpStats for the current user, using the
        /// single-field DefaultUserRequest as the request body.
        /// </summary>
        public void GetFriendStats(Action<StatsVersusUser[]> callback)
        {
            string json = JsonConvert.SerializeObject(new DefaultUserRequest(_manager.UserId));
            _manager.Consume("getPvpStats",
                             json,
                (string response) =>
            {
                // Any exception thrown while parsing is caught and turned into a null callback.
                // Unlike the map-stats handlers below, this catch writes nothing to the log.
                try
                    {
                    WSResponse wsresp = JsonConvert.DeserializeObject<WSResponse>(response);

                    // Success is judged by status "OK" alone; the envelope's code is not consulted
                    // here.
                    if (wsresp.status == "OK")
                    {
                        string strRespData = JsonConvert.SerializeObject(wsresp.data);
                        StatsVersusUser[] respData = JsonConvert.DeserializeObject<StatsVersusUser[]>(strRespData);
                        if (callback != null) callback.Invoke(respData);
                    }
                    else
                    {
                        if (callback != null) callback.Invoke(null);
                    }
                }
                catch (Exception)
                {
                    if (callback != null) callback.Invoke(null);
                }
            }, true);
        }

        /// <summary>
        /// The three map-stats methods share one result type, GetRegionalMapStatsResponse, and one
        /// handler shape. They differ only in request body and endpoint.
        /// </summary>
        public void GetRegionalMapStats(string federalState, int amount, Action<GetRegionalMapStatsResponse> callback)
        {
            // The argument order amount, federalState, userId follows the constructor's signature,
            // which forwards the first two values to GetRegionalStatsRequest.
            GetRegionalMapStatsRequest request = new GetRegionalMapStatsRequest(amount, federalState, _manager.UserId);
            string json = JsonConvert.SerializeObject(request);
            _manager.Consume("GetRegionalMapStats",
                            json,
                            (string response) =>
                            {
                                try
                                {
                                    WSResponse wsresp = JsonConvert.DeserializeObject<WSResponse>(response);

                                    if (wsresp.status == "OK")
                                    {
                                        string strRespData = JsonConvert.SerializeObject(wsresp.data);
                                        GetRegionalMapStatsResponse respData = JsonConvert.DeserializeObject<GetRegionalMapStatsResponse>(strRespData);
                                        if (callback != null) callback.Invoke(respData);
                                    }
                                    else
                                    {
                                        if (callback != null) callback.Invoke(null);
                                    }
                                }
                                catch (Exception e)
                                {
                                    // The exception is logged to the Unity console and then
                                    // reported as null, so the caller still receives exactly one
                                    // callback.
                                    Debug.LogError("Caught exception " + e);
                                    if (callback != null) callback.Invoke(null);
                                }

                            }, true);
        }

        /// <summary>
        /// Country-level map stats. The request carries the country, the isGroup flag and the user
        /// ID, all passed through unchanged.
        /// </summary>
        public void GetCountryMapStats(string country, bool isGroup, Action<GetRegionalMapStatsResponse> callback)
        {
            GetCountryMapStatsRequest request = new GetCountryMapStatsRequest(country, isGroup, _manager.UserId);
            string json = JsonConvert.SerializeObject(request);
            _manager.Consume("GetCountryMapStats",
                            json,
                            (string response) =>
                            {
                                try
                                {
                                    WSResponse wsresp = JsonConvert.DeserializeObject<WSResponse>(response);

                                    if (wsresp.status == "OK")
                                    {
                                        string strRespData = JsonConvert.SerializeObject(wsresp.data);
                                        GetRegionalMapStatsResponse respData = JsonConvert.DeserializeObject<GetRegionalMapStatsResponse>(strRespData);
                                        if (callback != null) callback.Invoke(respData);
                                    }
                                    else
                                    {
                                        if (callback != null) callback.Invoke(null);
                                    }
                                }
                                catch (Exception e)
                                {
                                    Debug.LogError("Caught exception " + e);
                                    if (callback != null) callback.Invoke(null);
                                }

                            }, true);
        }

        /// <summary>
        /// World-level map stats need no region or country, so the request body is only the
        /// DefaultUserRequest user ID.
        /// </summary>
        public void GetWorldMapStats(Action<GetRegionalMapStatsResponse> callback)
        {
            DefaultUserRequest request = new DefaultUserRequest(_manager.UserId);
            string json = JsonConvert.SerializeObject(request);
            _manager.Consume("GetWorldMapStats",
                            json,
                            (string response) =>
                            {
                                try
                                {
                                    WSResponse wsresp = JsonConvert.DeserializeObject<WSResponse>(response);

                                    if (wsresp.status == "OK")
                                    {
                                        string strRespData = JsonConvert.SerializeObject(wsresp.data);
                                        GetRegionalMapStatsResponse respData = JsonConvert.DeserializeObject<GetRegionalMapStatsResponse>(strRespData);
                                        if (callback != null) callback.Invoke(respData);
                                    }
                                    else
                                    {
                                        if (callback != null) callback.Invoke(null);
                                    }
                                }
                                catch (Exception e)
                                {
                                    Debug.LogError("Caught exception " + e);
                                    if (callback != null) callback.Invoke(null);
                                }

                            }, true);
        }
    }

    /// <summary>
    /// The contract RankingService fulfils. Every member returns void and delivers its result
    /// through a callback, which receives null on a failed request; UpdateMinigameScore receives 0
    /// instead.
    /// </summary>
    public interface IRankingService
    {
        void GetWorldRank(Action<GetUserRankResponse> callback);
        void GetStateRank(string zipcode, Action<GetStateRankResponse> callback);
        void GetDistrictRank(string zipcode, Action<GetDistrictRankResponse> callback);
        void GetWorldRankingList(int count, Action<UserRankElement[]> callback);
        void GetStateRankingList(int count, string zipcode, Action<GetRankingStateListResponse> callback);
        void GetCityRankingList(int count, string zipcode, Action<GetRankingListByCityResponse> callback);
        void UpdateMinigameScore(int score, string game, Action<int> callBack);
        void GetMinigameRankingList(string game, Action<MiniGameHighscore[]> callback);
        void GetMinigameScores(Action<GetMinigameScoresResponse> callBack);
        void GetFriendStats(Action<StatsVersusUser[]> callback);
        void GetRegionalStats(string federalState, int amount, Action<GetRegionalStatsResponse> callback);
        void GetRegionalMapStats(string federalState, int amount, Action<GetRegionalMapStatsResponse> callback);
        void GetCountryMapStats(string country, bool isGroup, Action<GetRegionalMapStatsResponse> callback);
        void GetWorldMapStats(Action<GetRegionalMapStatsResponse> callback);

    }
}
