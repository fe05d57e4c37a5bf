/*
 * Exposes a bool that shows or hides the game object, optionally inverted; with InvertValue set,
 * assigning true hides it.
 */
using UnityEngine;

namespace Evolution.UI
{
    public class TransformController : MonoBehaviour
    {
        public bool InvertValue = false;
        public bool SetActive
        {
            get { return gameObject.activeInHierarchy; }
            set
            {
								if (InvertValue) gameObject.SetActive(!value);
                else gameObject.SetActive(value);
            }
        }
    }
}
