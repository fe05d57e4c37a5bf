/*
 * Moves a progress value between 0 and 1 over Duration seconds and lets a subclass apply it
 * through SampleTo. The play methods only set the direction; Update advances or rewinds progress
 * each frame, stops at 1 or 0, and raises OnTweenComplete with the direction on the frame it
 * arrives. TweenBase<T> adds From and To endpoints, and the context-menu methods copy between
 * those and the live value.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Evolution.UI.Tweening
{
    public abstract class TweenBase : MonoBehaviour
    {
        // Settings
        public AnimationCurve TweenAnimation;
        public float Duration;
        public TweenDirection Direction;

        public TweenCompleted OnTweenComplete;

        /// <summary>
        /// Starts false with progress 0, so nothing moves until a forward play.
        /// </summary>
        private bool _isPlayingForwards;

        // Tweening
        private float _progress;

        public bool IsPlayForwards
        {
            get { return _isPlayingForwards; }
        }

        protected virtual void Awake()
        {
            _isPlayingForwards = false;
        }

        public abstract void SampleTo(float value);

        [ContextMenu("Play")]
        public void Play()
        {
            switch (Direction)
            {
                case TweenDirection.Forwards:
                    _isPlayingForwards = true;
                    break;
                case TweenDirection.Backwards:
                    _isPlayingForwards = false;
                    break;
                case TweenDirection.Toggle:
                    // Toggle reverses from the current progress, so a tween halfway up turns back
                    // from the middle.
                    _isPlayingForwards = !_isPlayingForwards;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void PlayForwards()
        {
            _isPlayingForwards = true;
        }

        public void PlayBackwards()
        {
            _isPlayingForwards = false;
        }

        protected virtual void Update()
        {
            // Fraction of the whole tween covered this frame; Duration 0.5 at 60 fps gives about
            // 0.0167/0.5 = 0.033. Duration 0 gives infinity, so the tween jumps straight to its
            // end.
            var percentGain = Time.deltaTime / (Duration / 1f);

            if (_isPlayingForwards && _progress < 1f)
            {
                // Tween up
                _progress += percentGain;
                // Clamping makes the last sample exactly 1; the branch is then skipped, so
                // completion fires once.
                _progress = Mathf.Min(_progress, 1f);
                SampleTo(_progress);
                if (_progress >= 1f && OnTweenComplete != null) OnTweenComplete.Invoke(_isPlayingForwards);
            }
            else if (!_isPlayingForwards && _progress > 0f)
            {
                // Tween Down
                _progress -= percentGain;
                _progress = Mathf.Max(_progress, 0f);
                SampleTo(_progress);
                // Fires once on the frame progress reaches 0, passing false.
                if (_progress <= 0f && OnTweenComplete != null) OnTweenComplete.Invoke(_isPlayingForwards);
            }
        }

        /// <summary>
        /// Snaps to the start and sets the direction backwards, so Update stays idle until played
        /// forwards again.
        /// </summary>
        public void SetToBeginning()
        {
            _progress = 0f;
            SampleTo(_progress);
            _isPlayingForwards = false;
        }

        #region Sync Forward/Backward to Value and Vice Verse Functions

        [ContextMenu("Set To 'From Value'")]
        public abstract void SetToFromValue();

        [ContextMenu("Set To 'To Value'")]
        public abstract void SetToToValue();

        [ContextMenu("Set Current as 'From Value'")]
        public abstract void SetFromToCurrentValue();

        [ContextMenu("Set Current as 'To Value'")]
        public abstract void SetToToCurrentValue();

        #endregion
    }

    public abstract class TweenBase<T> : TweenBase
    {
        /// <summary>
        /// Endpoints for SampleTo: progress 0 maps to From and 1 to To.
        /// </summary>
        public T From;
        public T To;
    }

    [Serializable]
    public class TweenCompleted : UnityEvent<bool>
    {
    }
}
