/*
 * Creates a copy of Prefab, either under this transform or with no parent, and remembers the
 * latest copy so the two-argument Execute can destroy it before making another.
 */
using UnityEngine;

namespace Evolution.UI.Popup
{
    public class InstantiatePrefab : MonoBehaviour
    {
        public bool ExecuteOnAwake = false;
        public bool ModifyPosition = false;
        public Vector2 Position = Vector2.zero;

        public GameObject Prefab;

        private GameObject _instance;

        private void Awake()
        {
            if (ExecuteOnAwake) Execute();
        }

        /// <summary>
        /// The previous copy is left alive; only the reference to it is replaced.
        /// </summary>
        public GameObject Execute(bool parentToTransform = true)
        {
            return DoWork(parentToTransform);
        }

        public GameObject Execute(bool destroyExistingInstance, bool parentToTransform = true)
        {
            if (destroyExistingInstance && _instance != null) Destroy(_instance);

            return DoWork(parentToTransform);
        }

        private GameObject DoWork(bool parentToTransform)
        {
            if (parentToTransform)
            {
                _instance = Instantiate(Prefab);
                // Passing false keeps the prefab's local layout relative to the new parent instead
                // of its world position.
                _instance.transform.SetParent(transform, false);
                // Position is applied only to a parented copy that has a RectTransform.
                if (ModifyPosition)
                {
                    var rect = _instance.GetComponent<RectTransform>();
                    if (rect != null)
                    {
                        rect.anchoredPosition = Position;
                    }
                }
            }
            else
            {
                _instance = Instantiate(Prefab);
            }
            return _instance;
        }
    }
}
