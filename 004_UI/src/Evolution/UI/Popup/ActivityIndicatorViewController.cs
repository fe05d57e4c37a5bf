/*
 * Spins Image about its z axis at RotationSpeed*100 degrees per second, so the default 5 gives
 * 500; Text is stored here but not used by this class.
 */
using UnityEngine;

namespace Evolution.UI.Popup
{
    public class ActivityIndicatorViewController : MonoBehaviour
    {
        public Transform Image;
        public float RotationSpeed = 5;
        public string Text = "Lädt...";

        private void Update()
        {
            Image.Rotate(Vector3.forward * RotationSpeed * 100 * Time.deltaTime);
        }
    }
}
