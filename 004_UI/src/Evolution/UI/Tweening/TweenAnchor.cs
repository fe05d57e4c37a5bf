/*
 * Tweens a RectTransform's anchors between two Anchor values. SampleTo passes progress through
 * TweenAnimation's curve and lerps Min and Max separately. The context-menu entries either snap
 * the anchors to one end or capture the current anchors as an end.
 */
using System;
using UnityEngine;

namespace Evolution.UI.Tweening
{
    [Serializable]
    public struct Anchor
    {
        public Vector2 Min;
        public Vector2 Max;
    }

    /// <summary>
    /// Tweens a RectTransform's anchorMin and anchorMax between From and To.
    /// </summary>
    [RequireComponent(typeof (RectTransform))]
    public class TweenAnchor : TweenBase<Anchor>
    {
        private RectTransform _rect;

        protected override void Awake()
        {
            base.Awake();
            _rect = GetComponent<RectTransform>();
        }

        public override void SampleTo(float value)
        {
            // SampleTo and the capture methods fetch the RectTransform themselves in case they run
            // before Awake has cached it.
            if (_rect == null) _rect = GetComponent<RectTransform>();
            // Vector2.Lerp clamps t to 0..1, so a curve that overshoots stops at From or To.
            var t = TweenAnimation.Evaluate(value);
            _rect.anchorMin = Vector2.Lerp(From.Min, To.Min, t);
            _rect.anchorMax = Vector2.Lerp(From.Max, To.Max, t);
        }

        [ContextMenu("Set To 'From Value'")]
        public override void SetToFromValue()
        {
            SampleTo(0);
        }

        [ContextMenu("Set To 'To Value'")]
        public override void SetToToValue()
        {
            SampleTo(1f);
        }

        [ContextMenu("Set Current as 'From Value'")]
        public override void SetFromToCurrentValue()
        {
            if (_rect == null) _rect = GetComponent<RectTransform>();
            From = new Anchor { Min = _rect.anchorMin, Max = _rect.anchorMax };
        }

        [ContextMenu("Set Current as 'To Value'")]
        public override void SetToToCurrentValue()
        {
            if (_rect == null) _rect = GetComponent<RectTransform>();
            To = new Anchor { Min = _rect.anchorMin, Max = _rect.anchorMax };
        }
    }
}
