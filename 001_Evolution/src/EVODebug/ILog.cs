using System;

namespace Evolution.EVODebug
{
    /// <summary>
    /// Debug has one overload for text and one for an Exception.
    /// </summary>
    public interface ILog
    {
        void Debug(string p0);
        void Info(string s);
        void Debug(Exception p0);
        void Error(string s);
        void Warn(string s);
    }
}
