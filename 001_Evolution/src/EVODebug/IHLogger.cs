using UnityEngine;

namespace Evolution.EVODebug
{
    public class IHLogger : ILog
    {
        #region ILog implementation

        public void Debug(string p0)
        {
            UnityEngine.Debug.Log("[Debug] " + p0);
        }

        public void Info(string s)
        {
            UnityEngine.Debug.Log("[INFO] " + s);
        }

        public void Debug(System.Exception p0)
        {
            UnityEngine.Debug.Log("[DEBUG] " + p0);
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
