/*
 * Implements ILog by forwarding each call to the Unity console with a level tag in front of the
 * text. Error and Warn go through LogError and LogWarning, and the other three go through
 * Debug.Log. An exception is concatenated into the string, so its ToString text is written,
 * including the stack trace.
 */
using UnityEngine;

namespace Evolution.EVODebug
{
    public class IHLogger : ILog
    {
        #region ILog implementation

        public void Debug(string message)
        {
            UnityEngine.Debug.Log("[Debug] " + message);
        }

        public void Info(string s)
        {
            UnityEngine.Debug.Log("[INFO] " + s);
        }

        public void Debug(System.Exception exception)
        {
            UnityEngine.Debug.Log("[DEBUG] " + exception);
        }

        public void Error(string s)
        {
            UnityEngine.Debug.LogError("[ERROR] " + s);
        }

        public void Warn(string s)
        {
            UnityEngine.Debug.LogWarning("[WARN] " + s);
        }

        #endregion
    }
}
