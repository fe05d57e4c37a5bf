/*
 * Builds a pie chart from stacked, radially filled UI images, one child object per segment. Each
 * added segment fills the fraction given by its Percent. It is rotated from the previous segment's
 * rotation and fill so the slices sit side by side. An ordered list finds the last segment and a
 * map leads from each segment to its object; ClearSegments empties both.
 */
using System.Collections.Generic;
using Evolution.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Evolution.UI.ViewControllers
{
    public class UIPieChartController : MonoBehaviour
    {
        /// <summary>
        /// PieChartSegment keys compare by reference, so adding the same segment instance twice
        /// throws from Dictionary.Add.
        /// </summary>
        private readonly Dictionary<IPieChartSegment, GameObject> _gameObjects =
            new Dictionary<IPieChartSegment, GameObject>();

        /// <summary>
        /// Keeps the order of addition; the last entry drives the next segment's rotation.
        /// </summary>
        private readonly List<IPieChartSegment> _segments = new List<IPieChartSegment>();
        private int _segmentCount;
        /// <summary>
        /// Sprite given to every segment that AddSegment(PieChartSegment) creates.
        /// </summary>
        public Sprite Texture;

        public void AddSegment(PieChartSegment segment)
        {
            // The suffix comes from the current count, so names run Segment_0, Segment_1 and so on
            // until the next clear.
            var segmentObject = new GameObject("Segment_" + _segments.Count, typeof(RectTransform));
            segmentObject.transform.SetParent(transform, false);
            // Anchoring every segment at the parent's top-left corner gives them all the same
            // placement, so they overlap into one disc.
            var transformRect = segmentObject.transform as RectTransform;
            //set segment objects anchors to top left
            if (transformRect != null)
                transformRect.anchorMin = new Vector2(0f, 1f);
            if (transformRect != null)
                transformRect.anchorMax = new Vector2(0f, 1f);

            var imageComponent = segmentObject.AddComponent<Image>();
            imageComponent.sprite = Texture;
            imageComponent.type = Image.Type.Filled;
            imageComponent.color = segment.Color;
            imageComponent.fillMethod = Image.FillMethod.Radial360;
            // Filling starts at the right edge; a Percent of 0.25 shows a quarter disc from there.
            imageComponent.fillOrigin = (int) Image.Origin360.Right;
            imageComponent.fillAmount = segment.Percent;

            float rotation;

            if (_segments.Count == 0)
            {
                rotation = 0;
            }
            else
            {
                var lastObject = _gameObjects[_segments[_segments.Count - 1]];
                var lastRotation = lastObject.transform.eulerAngles.z;
                // Example with fractions 0.25, 0.5 and 0.25: the first segment sits at 0. The
                // second reads 0 and subtracts 90, giving -90. The third reads that back from
                // eulerAngles as 270 and subtracts 180, giving 90, the same angle as -270.
                rotation = lastRotation - _segments[_segments.Count - 1].Percent * 360;
            }

            // The segment is recorded only after its rotation is computed, because the calculation
            // must read the previous segment, not this one.
            _segments.Add(segment);
            _gameObjects.Add(segment, segmentObject);
            segmentObject.transform.rotation = Quaternion.Euler(0, 0, rotation);
        }

        /// <summary>
        /// Adopts an existing object instead of creating one. The object must already carry an
        /// Image component; sprite and fill origin are left as they are.
        /// </summary>
        public GameObject AddSegment(GameObject segment)
        {
            segment.transform.SetParent(transform, false);
            var transformRect = segment.transform as RectTransform;
            var pieChartSegment = segment.GetInterface<IPieChartSegment>();

            var imageComponent = segment.GetComponent<Image>();
            imageComponent.color = pieChartSegment.Color;
            imageComponent.fillMethod = Image.FillMethod.Radial360;
            imageComponent.fillAmount = pieChartSegment.Percent;

            float rotation;

            if (_segments.Count == 0)
            {
                rotation = 0;
            }
            else
            {
                var lastObject = _gameObjects[_segments[_segments.Count - 1]];
                var lastRotation = lastObject.transform.eulerAngles.z;
                // This overload adds the previous fill angle rather than subtracting it, so it
                // steps the opposite way round from AddSegment(PieChartSegment).
                rotation = lastRotation + _segments[_segments.Count - 1].Percent * 360;
            }

            segment.transform.rotation = Quaternion.Euler(0, 0, rotation);

            _segments.Add(pieChartSegment);
            _gameObjects.Add(pieChartSegment, segment);

            // Returns the same object it was given.
            return segment;
        }


        public void ClearSegments()
        {
            foreach (KeyValuePair<IPieChartSegment, GameObject> segment in _gameObjects)
            {
                // Unity's overloaded null check also skips objects already destroyed elsewhere,
                // for example along with a parent.
                if (segment.Value != null)
                {
                    Destroy(segment.Value);
                }
            }

            // Emptying both collections makes the next segment start again at rotation 0. Destroy
            // itself takes effect only at the end of the frame.
            _gameObjects.Clear();
            _segments.Clear();
        }
    }
}
