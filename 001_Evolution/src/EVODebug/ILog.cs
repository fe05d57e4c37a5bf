/*
 * Logging contract with debug, info, warn and error levels; Debug also takes exceptions.
 */
using System;

namespace Evolution.EVODebug
{
    public interface ILog
    {
        void Debug(string message);
        void Info(string s);
        void Debug(Exception exception);
        void Error(string s);
        void Warn(string s);
    }
}
