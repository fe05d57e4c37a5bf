/*
 * Every frame, in edit mode as well, sets the right anchor of the bar and its thumb to Progress,
 * keeping their y anchors.
 */
using UnityEngine;

namespace Evolution.UI.Components
{
    [ExecuteInEditMode]
    public class UIProgressBar : MonoBehaviour
    {
        [Range(0, 1f)] public float Progress;

        public RectTransform ProgressBar;

        public RectTransform Thumb;

        private void Update()
        {
            // Progress 0.5 puts the bar's right edge at the middle of its parent's width.
            ProgressBar.anchorMax = new Vector2(Progress, ProgressBar.anchorMax.y);
            Thumb.anchorMax = new Vector2(Progress, Thumb.anchorMax.y);
        }
    }
}
