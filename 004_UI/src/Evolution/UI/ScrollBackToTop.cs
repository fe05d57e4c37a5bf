/*
 * When the view appears, jumps the required ScrollRect back to its top; the component is cached
 * once in Awake.
 */
using Evolution.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Evolution.UI
{
    [RequireComponent(typeof (ScrollRect))]
    public class ScrollBackToTop : MonoBehaviour, IViewController
    {
        private ScrollRect _scrollRect;

        private void Awake()
        {
            _scrollRect = GetComponent<ScrollRect>();
        }

        public void OnViewDidAppear()
        {
            // In Unity's ScrollRect, 1 is the top of the content and 0 the bottom.
            _scrollRect.verticalNormalizedPosition = 1f;
        }

        public void OnViewDidDisappear()
        {
        }
    }
}
