/*
 * Wraps each server call: it builds a request object, serializes it with Json.NET and sends it by
 * endpoint name through the manager's Consume or Post. Replies are read as WSResponse. Their
 * untyped data is serialized and deserialized again to reach the target type. Failures, whether a
 * non-OK code, an unparsable status or an exception, are logged where caught and reported to the
 * optional callback as null or Failed. The update posts report true without reading the reply.
 */
using System;
using System.Collections.Generic;
using Evolution.Common;
using Evolution.Web;
using Evolution.Webservice;
using Evolution.Webservice.Consumers;
using Evolution.Webservice.Enums;
using Evolution.Webservice.RestModels;
using Newtonsoft.Json;
using UnityEngine;

namespace Evolution.Multiplayer
{
    public class GameSessionService<T> : WebConsumerBase, ISessionService<T> where T : IStateConverter
    {
        public GameSessionService(IWebserviceManager manager)
            : base(manager)
        {
        }

        public class FindLiveMatchRequest
        {
            public int UserId;
        }

        public class FindLiveMatchResponse
        {
            public int OpponentId;
        }

        /// <summary>
        /// The reply code is not checked; any payload that deserializes is passed on, and an
        /// exception yields null.
        /// </summary>
        public void FindLiveMatch(System.Action<FindLiveMatchResponse> callBack)
        {
            FindLiveMatchRequest request = new FindLiveMatchRequest()
            {
                UserId = _manager.UserId
            };

            var jsonRequest = JsonConvert.SerializeObject(request);

            _manager.Consume("StartInstantMatch", jsonRequest, (json) => {

                try
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);
                    // Serializing response.data and deserializing it again converts the untyped
                    // data object into the typed response.
                    var liveMatch = JsonConvert.DeserializeObject<FindLiveMatchResponse>(JsonConvert.SerializeObject(response.data));

                    if (callBack != null)
                        callBack(liveMatch);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    if (callBack != null)
                        callBack(null);
                }

            }, true);
        }

        /// <summary>
        /// Only the challenger id is set, and the opponent is left at its default. A status that
        /// cannot be parsed into a response code becomes Failed.
        /// </summary>
        public void ChallengeAnyUser(Action<ChallengeUserResponseCode> callback = null)
        {
            var request = new ChallengeUserRequest()
            {
                ChallengerId = _manager.UserId.ToString(),

            };
            var jsonRequest = JsonConvert.SerializeObject(request);
            _manager.Consume("challengeanyuser", jsonRequest, (json) =>
            {
                try
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);

                    ChallengeUserResponseCode codeResponse;
                    if (!EnumX.TryParse(response.status, true, out codeResponse))
                    {
                        if (callback != null)
                            callback(ChallengeUserResponseCode.Failed);
                        return;
                    }
                    if (callback != null)
                        callback(codeResponse);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    if (callback != null)
                        callback(ChallengeUserResponseCode.Failed);
                }
            }, true);
        }

        /// <summary>
        /// Both ids are sent as strings; as in ChallengeAnyUser, an unparsable status becomes
        /// Failed.
        /// </summary>
        public void ChallengeUser(int opponentId, Action<ChallengeUserResponseCode> callback = null)
        {
            var request = new ChallengeUserRequest()
            {
                ChallengerId = _manager.UserId.ToString(),
                OpponentId = opponentId.ToString()
            };

            var jsonRequest = JsonConvert.SerializeObject(request);
            _manager.Consume("challengeuser", jsonRequest, (json) =>
            {

                try
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);

                    ChallengeUserResponseCode codeResponse;
                    if (!EnumX.TryParse(response.status, true, out codeResponse))
                    {
                        if (callback != null)
                            callback(ChallengeUserResponseCode.Failed);
                        return;
                    }
                    if (callback != null)
                        callback(codeResponse);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    if (callback != null)
                        callback(ChallengeUserResponseCode.Failed);
                }
            }, true);
        }

        /// <summary>
        /// The callback receives the typed session response, or null on a non-OK code or an
        /// exception.
        /// </summary>
        public void GetGameSessionUpdate(int sessionId, string language = "de", Action<GameSessionResponse<T>> callback = null)
        {

            GetSessionRequest request = new GetSessionRequest()
            {
                Language = language,
                SessionId = sessionId,
                UserId = _manager.UserId
            };

            var jsonRequest = JsonConvert.SerializeObject(request);

            _manager.Consume("getsessionupdate", jsonRequest, (json)
                =>
            {
                try
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);
                    if (response.code != StatusCode.OK)
                    {
                        if (callback != null)
                            callback(null);
                        return;
                    }
                    var gameSessionResponse = JsonConvert.DeserializeObject<GameSessionResponse<T>>(JsonConvert.SerializeObject(response.data));
                    if (callback != null)
                        callback(gameSessionResponse);

                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    if (callback != null)
                        callback(null);
                }
            }, true);
        }

        /// <summary>
        /// The callback receives the Sessions array, or null on a non-OK code or an exception;
        /// GameSessionManager treats null as a failed sync.
        /// </summary>
        public void GetAllGameSessions(Action<GameSessionResponse<T>[]> callback = null)
        {
            GetAllGameSessionsRequest<T> request = new GetAllGameSessionsRequest<T>()
            {
                UserId = _manager.UserId.ToString()
            };

            var jsonRequest = JsonConvert.SerializeObject(request);

            // This handler passes false as the last Consume argument, unlike the other calls.
            _manager.Consume("getallsessions", jsonRequest, (json) =>
                {
                    try
                    {
                        var response = JsonConvert.DeserializeObject<WSResponse>(json);

                        if (response.code == StatusCode.OK)
                        {
                            var responseObject = JsonConvert.DeserializeObject<GetAllGameSessionsResponse<T>>(JsonConvert.SerializeObject(response.data));

                            if (callback != null)
                                callback(responseObject.Sessions);
                        }
                        else
                        {
                            if (callback != null)
                                callback(null);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        if (callback != null)
                            callback(null);
                    }
                },false);
        }

        /// <summary>
        /// The reply is passed on typed only when its code is OK; otherwise the callback receives
        /// null.
        /// </summary>
        public void FindPlayersInVicinity(string zipcode, float radius, int maxUsers, Action<GetPlayersInVicinityResponse> callback)
        {
            GetPlayersInVicinityRequest request = new GetPlayersInVicinityRequest(
                zipcode,
                radius,
                _manager.UserId,
                maxUsers
            );

            var jsonRequest = JsonConvert.SerializeObject(request); 

            _manager.Consume("getUsersInRadius", jsonRequest, (json) =>
            {
                try
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);

                    if (response.code == StatusCode.OK)
                    {
                        var vicinityResponse =
                        JsonConvert.DeserializeObject<GetPlayersInVicinityResponse>(
                            JsonConvert.SerializeObject(response.data));

                        if (callback != null)
                        {
                            callback(vicinityResponse);
                        }

                    }
                    else
                    {
                        if (callback != null)
                            callback(null);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    if (callback != null)
                        callback(null);
                }
            }, true);
        }

        /// <summary>
        /// The language is fixed to "de" here. A successful reply is turned into a GameSession;
        /// failure yields null.
        /// </summary>
        public void ReplyChallenge(int gameSessionId, bool reply, Action<GameSession<T>> callback)
        {

            var request = new AnswerChallengeRequest() { UserId = _manager.UserId, Language = "de", Reply = reply, SessionId = gameSessionId };

            var jsonRequest = JsonConvert.SerializeObject(request);
            _manager.Consume("replychallengerequest", jsonRequest, (json) =>
            {
                try
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);
                    if (response.code != StatusCode.OK)
                    {
                        if (callback != null)
                            callback(null);

                        return;
                    }

                    var gameSessionResponse = JsonConvert.DeserializeObject<GameSessionResponse<T>>(JsonConvert.SerializeObject(response.data));
                    GameSession<T> session = new GameSession<T>(gameSessionResponse);

                    if (callback != null)
                        callback(session);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    if (callback != null)
                        callback(null);
                }
            }, true);
        }

        /// <summary>
        /// Whenever the manager invokes the handler, the callback gets true; the reply is not read.
        /// </summary>
        public void UpdateSession(GameSession<T> session, System.Action<bool> callback)
        {
            Evolution.EVODebug.IHDebug.Logger.Info("Updateing Session: " + session.Id);

            var request = new UpdateSessionRequest<T>()
            {
                GameSession = session,
            };

            var jsonRequest = JsonConvert.SerializeObject(request);
            _manager.Post("updatesession", jsonRequest, (json) =>
            {
                if (callback != null)
                    callback(true);
            }, true);
        }

        /// <summary>
        /// The array is copied into a list for the request; as with a single update, the callback
        /// gets true without reading the reply.
        /// </summary>
        public void BatchUpdateSessions(GameSession<T>[] sessions, System.Action<bool> callback)
        {
            Evolution.EVODebug.IHDebug.Logger.Info("Batch updating session: " + sessions.Length);

            var request = new BatchUpdateSessionRequest<T>()
            {
                GameSessions = new List<GameSession<T>>(sessions),
            };

            var jsonRequest = JsonConvert.SerializeObject(request);
            _manager.Post("updatesessions", jsonRequest, (json) =>
            {
                if (callback != null)
                    callback(true);
            }, true);
        }

        /// <summary>
        /// The reply is ignored, and the callback only signals that the manager returned.
        /// </summary>
        public void ForfeitSession(int sessionId, System.Action callback = null)
        {
            var request = new ForfeitMatchRequest()
            {
                SessionId = sessionId,
                UserId = this._manager.UserId
            };

            var jsonRequest = JsonConvert.SerializeObject(request);

            _manager.Consume("forfeitmatch", jsonRequest, (json) =>
            {
                if (callback != null)
                    callback();

            }, true);
        }

        /// <summary>
        /// Sends the question id and ignores the reply; the callback only signals that the manager
        /// returned.
        /// </summary>
        public void ReportError(int questionId, System.Action callback = null)
        {
            var request = new Evolution.Webservice.RestModels.ReportQuestionErrorRequest(questionId);

            var jsonRequest = JsonConvert.SerializeObject(request);

            _manager.Consume("reportError", jsonRequest, (json) =>
            {
                if (callback != null)
                    callback();

            }, true);
        }
    }
}
