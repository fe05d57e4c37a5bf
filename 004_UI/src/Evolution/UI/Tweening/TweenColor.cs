/*
 * Blends a Graphic's color between From and To using progress directly, without the TweenAnimation
 * curve. The context-menu methods fetch the Graphic when it is still unset, then either apply an
 * endpoint or store the current color as one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evolution.UI.Tweening
{
    [RequireComponent(typeof (Graphic))]
    public class TweenColor : TweenBase<Color>
    {
        private Graphic _graphic;

        protected override void Awake()
        {
            base.Awake();

            _graphic = GetComponent<Graphic>();
        }

        public override void SampleTo(float value)
        {
            // Progress 0.5 gives the midpoint of From and To in every channel, alpha included.
            _graphic.color = Color.Lerp(From, To, value);
        }

        #region Sync Forward/Backward to Value and Vice Verse Functions

        [ContextMenu("Set To 'From Value'")]
        public override void SetToFromValue()
        {
            // The Graphic is fetched here because these menu commands can run before Awake has set
            // it.
            if (_graphic == null) _graphic = GetComponent<Graphic>();
            SampleTo(0);
        }

        [ContextMenu("Set To 'To Value'")]
        public override void SetToToValue()
        {
            if (_graphic == null) _graphic = GetComponent<Graphic>();
            SampleTo(1f);
        }

        [ContextMenu("Set Current as 'From Value'")]
        public override void SetFromToCurrentValue()
        {
            if (_graphic == null) _graphic = GetComponent<Graphic>();
            // Stores the color now on screen as the starting value.
            From = _graphic.color;
        }

        [ContextMenu("Set Current as 'To Value'")]
        public override void SetToToCurrentValue()
        {
            if (_graphic == null) _graphic = GetComponent<Graphic>();
            To = _graphic.color;
        }

        #endregion
    }
}
