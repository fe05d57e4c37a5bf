/*
 * Implements pull-to-refresh on a scroll view. While the content is at its top, vertical drags
 * move the Center rect's anchors down. Releasing past the threshold fires onThresholdExceeded, and
 * the anchors then snap back to the top edge.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Evolution.UI
{
    public class UIRefreshDrag : MonoBehaviour, IEndDragHandler, IDragHandler
    {
        private float _normalizedPosY;
        public RectTransform Center;
        public float NormalizedLength { get; private set; }
        public UnityEvent onThresholdExceeded;
        public ScrollRect scrollRect;
        public float Speed = 0.5f;
        [Range(0f, 1f)]
        public float threshold = 0.75f;

        public void OnDrag(PointerEventData eventData)
        {
            // Below the top (normalized position under 1), the rect is pinned to the top edge and
            // no pull distance is recorded.
            if (scrollRect.verticalNormalizedPosition < 1.0f)
            {
                Center.anchorMin = new Vector2(0, 1);
                Center.anchorMax = new Vector2(1, 1);

                _normalizedPosY = 0;
            }
            else
            {
                var delta = eventData.delta.y;
                // The drag delta is scaled by screen height and Speed and clamped to 0..1; a -100
                // pixel drag on a 1000 pixel screen at Speed 0.5 lowers both anchors by 0.05.
                Center.anchorMin = new Vector2(Center.anchorMin.x , Mathf.Clamp01(Center.anchorMin.y +  delta / Screen.height * Speed));
                Center.anchorMax = new Vector2(Center.anchorMax.x , Mathf.Clamp01(Center.anchorMax.y + delta / Screen.height*Speed));

                _normalizedPosY = 1.0f - Center.anchorMin.y;
                // With threshold 0.75, an anchor y of 0.75 or more gives 0, 0.375 gives 0.5, and 0
                // gives 1.
                NormalizedLength = 1.0f - Mathf.InverseLerp(0,threshold, Center.anchorMin.y);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // The pulled distance is 1 minus the anchor y, so with the default 0.75 the event
            // fires only once the anchor has dropped below 0.25.
            if (_normalizedPosY > threshold)
            {
                if (onThresholdExceeded != null) onThresholdExceeded.Invoke();
            }

            Center.anchorMin = new Vector2(0, 1);
            Center.anchorMax = new Vector2(1, 1);
            _normalizedPosY = 0;
        }
    }
}
