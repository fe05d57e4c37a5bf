/*
 * Moves a RectTransform's anchored position between From and To, first passing progress through
 * the TweenAnimation curve. The context-menu methods fetch the RectTransform when it is still
 * unset, then apply an endpoint or store the current position as one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evolution.UI.Tweening
{
    [RequireComponent(typeof (RectTransform))]
    public class TweenRectPosition : TweenBase<Vector2>
    {
        private RectTransform _rect;

        protected override void Awake()
        {
            base.Awake();

            _rect = GetComponent<RectTransform>();
        }

        public override void SampleTo(float value)
        {
            // The curve reshapes timing: a value of 0.8 at progress 0.5 places the element 80% of
            // the way at half time. Vector2.Lerp clamps to 0..1, so a curve above 1 cannot push
            // past To.
            _rect.anchoredPosition = Vector2.Lerp(From, To, TweenAnimation.Evaluate(value));
        }

        #region Sync Forward/Backward to Value and Vice Verse Functions

        [ContextMenu("Set To 'From Value'")]
        public override void SetToFromValue()
        {
            // Fetched here because menu commands can run before Awake has set _rect.
            if (_rect == null) _rect = GetComponent<RectTransform>();
            SampleTo(0);
        }

        [ContextMenu("Set To 'To Value'")]
        public override void SetToToValue()
        {
            if (_rect == null) _rect = GetComponent<RectTransform>();
            SampleTo(1f);
        }

        [ContextMenu("Set Current as 'From Value'")]
        public override void SetFromToCurrentValue()
        {
            if (_rect == null) _rect = GetComponent<RectTransform>();
            // Stores the current anchored position as the starting value.
            From = _rect.anchoredPosition;
        }

        [ContextMenu("Set Current as 'To Value'")]
        public override void SetToToCurrentValue()
        {
            if (_rect == null) _rect = GetComponent<RectTransform>();
            To = _rect.anchoredPosition;
        }

        #endregion
    }
}
