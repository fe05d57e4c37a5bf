/*
 * Shows only the content object whose array position matches a tab index; TabChangedEvent wraps
 * UnityEvent<int> so an event carrying that index can be serialized.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Evolution.UI.Components
{
    [Serializable]
    public class TabChangedEvent : UnityEvent<int>
    {
    }

    public class TabContentController : MonoBehaviour
    {
        public GameObject[] Content;

        /// <summary>
        /// An index outside 0..Length-1, such as -1, deactivates every object.
        /// </summary>
        public void OnTabIndexChanged(int index)
        {
            for (var i = 0; i < Content.Length; i++)
            {
                Content[i].SetActive(i == index);
            }
        }
    }
}
