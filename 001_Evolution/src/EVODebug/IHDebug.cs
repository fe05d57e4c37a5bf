/*
 * Exposes one shared ILog, created once by the static constructor.
 */
using UnityEngine;

namespace Evolution.EVODebug
{
    public class IHDebug : MonoBehaviour
    {
        public static ILog Logger;

        static IHDebug()
        {
            Logger = new IHLogger();
        }
    }
}
