/*
 * Grouped preferences: GetAll loads a group through a callback, Set writes a value, and Get reads
 * by key alone.
 */
using System;

namespace Evolution.Interfaces
{
    public interface IPlayerPrefs
    {
        void GetAll(string group, Action callback);
        void Set(string group, string key, string value);
        string Get(string key, string defaultValue = "");
    }
}
