/*
 * Wraps a remote key-value store addressed by group and key. Each method builds a small request
 * model, serializes it to JSON and passes it to the shared IWebserviceManager.Consume under a
 * fixed method name. The reply arrives later in a lambda, which deserializes a WSResponse and
 * checks its code. The single-value calls also check its status text, then report to the optional
 * callback. Failures reach the caller only through that callback: single-value calls report an
 * empty string and group calls report null.
 */
using System;
using System.Collections.Generic;
using Evolution.Common;
using Evolution.EVODebug;
using Evolution.Webservice.Interfaces;
using Evolution.Webservice.RestModels;
using Evolution.Web;
using Newtonsoft.Json;

namespace Evolution.Webservice.Consumers
{
    public class KeyValueService : WebConsumerBase, IKeyValueService
    {
        #region Public enums

        /// <summary>
        /// A reply counts as a success only when EnumX.TryParse maps its status text onto this
        /// enum, and Ok is the enum's only member.
        /// </summary>
        public enum KeyValueResponseCode
        {
            Ok = 0,
        }

        #endregion

        #region Public constructors

        public KeyValueService(IWebserviceManager manager) : base(manager)
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns at once. The callback later receives the stored value, or "" on a non-OK code or
        /// an unrecognised status, so a failure looks the same as an empty stored value.
        /// </summary>
        public void GetValue(string key, string group, Action<string> callback)
        {
            var request = new GetKeyValueGetRequest {
                Key = key,
                Group = group
            };
            string data = JsonConvert.SerializeObject(request);
            // The final true is haltOnError, passed through to the HTTP request.
            _manager.Consume("GetKeyValue", data, 
                (json) =>
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);
                    if(response.code != StatusCode.OK)
                    {
                        if (callback != null)
                            callback("");
                        return;
                    }

                    KeyValueResponseCode parsedCode;
                    if(EnumX.TryParse(response.status,true,out parsedCode ))
                    {
                        // response.data is sent through a JSON round trip to turn it into the
                        // typed GetKeyValueGetResponse, and only its Value reaches the callback.
                        var resData = JsonConvert.DeserializeObject<GetKeyValueGetResponse>(JsonConvert.SerializeObject(response.data));
                        if (callback != null)
                            callback(resData.Value);
                    }
                    else
                    {
                        if (callback != null)
                            callback("");
                    }
                }, true);
        }
        
        /// <summary>
        /// Override is copied into the request unchanged. On success the callback gets
        /// response.data converted with ToString rather than a parsed model, and on failure it gets
        /// "".
        /// </summary>
        public void SetValue(string key, string value, string group, bool Override = false, Action<string> callBack = null)
        {
            var request = new SetKeyValueGetRequest
            {
                Key = key,
                Group = group,
                Value = value,
                Override = Override
            };
            string data = JsonConvert.SerializeObject(request);
            _manager.Consume("SetKeyValue", data,
                (json) =>
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);
                    if (response.code != StatusCode.OK)
                    {
                        if (callBack != null)
                            callBack("");
                        return;
                    }
                    KeyValueResponseCode parsedCode;
                    if (EnumX.TryParse(response.status,true,out parsedCode))
                    {
                        if (callBack != null)
                            callBack(response.data.ToString());
                    }
                    else
                    {
                        if (callBack != null)
                            callBack("");
                        // Only the unrecognised-status branch writes a warning, which includes the
                        // raw reply JSON; a non-OK code returns above without logging.
                        IHDebug.Logger.Warn("[InventoryService] Failed to Save inventory: " + json);
                    }
                }, true);

        }

        #endregion

        /// <summary>
        /// Unlike the single-value calls, this checks only the response code and skips the status
        /// parse, so any OK reply is deserialized. A failure yields null rather than an empty
        /// dictionary.
        /// </summary>
        public void GetGroupValues(string group, Action<Dictionary<string, string>> callback)
        {
            var request = new GetGroupValuesRequest
            {
                Group = group
            };
            string data = JsonConvert.SerializeObject(request);
            _manager.Consume("getallkeyvalues", data,
                (json) =>
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);
                    if (response.code != StatusCode.OK)
                    {
                        if (callback != null)
                            callback(null);
                        return;
                    }

                    // Pairs is read through the DictionaryOrEmptyArrayConverter declared on
                    // GetGroupValuesResponse.
                    var resData = JsonConvert.DeserializeObject<GetGroupValuesResponse>(JsonConvert.SerializeObject(response.data));
                    if (callback != null)
                        callback(resData.Pairs);
                }, true);
        }

        /// <summary>
        /// Follows the same flow as the overload above, but the request also carries userId and
        /// goes to getallkeyvaluesofuser instead of getallkeyvalues.
        /// </summary>
        public void GetGroupValues(int userId, string group, Action<Dictionary<string, string>> callback)
        {
            var request = new GetGroupValuesOfUserRequest(userId,group);
            string data = JsonConvert.SerializeObject(request);
            _manager.Consume("getallkeyvaluesofuser", data,
                (json) =>
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);
                    if (response.code != StatusCode.OK)
                    {
                        if (callback != null)
                            callback(null);
                        return;
                    }

                    var resData = JsonConvert.DeserializeObject<GetGroupValuesResponse>(JsonConvert.SerializeObject(response.data));
                    if (callback != null)
                        callback(resData.Pairs);
                }, true);
        }
    }
}
