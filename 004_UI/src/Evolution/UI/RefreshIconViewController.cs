/*
 * Each frame, blends the refresh icon's look by how far RefreshDrag has been pulled: the arrow's
 * color, its rotation about z and the background color all move from their start values to their
 * end values.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evolution.UI
{
    public class RefreshIconViewController : MonoBehaviour
    {
        public Image Arrow;
        public float ArrowAngleEnd;

        public float ArrowAngleStart;

        public Color ArrowColorEnd;

        public Color ArrowColorStart;

        public Image Background;

        public Color BackgroundColorEnd;

        public Color BackgroundColorStart;

        public UIRefreshDrag RefreshDrag;
        public RectTransform RefreshIcon;

        private void Update()
        {
            // Both Lerps clamp to 0..1, so an nl of 0.5 puts the arrow halfway between
            // ArrowAngleStart and ArrowAngleEnd.
            var nl = RefreshDrag.NormalizedLength;
            Arrow.color = Color.Lerp(ArrowColorStart, ArrowColorEnd, nl);
            Arrow.rectTransform.rotation = Quaternion.Euler(0, 0, Mathf.Lerp(ArrowAngleStart, ArrowAngleEnd, nl));

            Background.color = Color.Lerp(BackgroundColorStart, BackgroundColorEnd, nl);
        }
    }
}
