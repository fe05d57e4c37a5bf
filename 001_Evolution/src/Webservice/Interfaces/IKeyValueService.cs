/*
 * Server-side key-value storage grouped by name, including another user's group by user id.
 * Parameters run key then group, the reverse of ILocalKeyValueStore, and Override defaults to
 * false.
 */
using System;
using System.Collections.Generic;

namespace Evolution.Webservice.Interfaces
{
    public interface IKeyValueService
    {
        void GetValue(string key, string group, Action<string> callback);
        void SetValue(string key, string value, string group, bool Override = false, Action<string> callBack = null);
        void GetGroupValues(string group, Action<Dictionary<string, string>> callback);
        void GetGroupValues(int userId, string group, Action<Dictionary<string, string>> callback);
    }
}
