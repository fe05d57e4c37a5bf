/*
 * Implements ITransition for a panel carrying an Animator and a CanvasGroup. OpenPanel and
 * ClosePanel branch on Transition. None acts at once. MoveIn fires the Animator's Open or Close
 * trigger and polls layer 0 in a coroutine. The four directional moves add a TweenRectPosition and
 * wait out its duration. Fade and PopUp drive CanvasGroup alpha with the Animator disabled. When
 * closing, None and the directional moves destroy or deactivate the object according to destroy,
 * while MoveIn deactivates it.
 */
using System;
using System.Collections;
using Evolution.UI;
using Evolution.UI.Tweening;
using UnityEngine;

/// <summary>
/// UITransition animations via animator
/// </summary>
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(CanvasGroup))]
public class UITransitionController : MonoBehaviour, ITransition
{
    /// <summary>
    /// These names must match the states and triggers in the Animator controller; Open is both a
    /// state name and a trigger name.
    /// </summary>
    private const string ClosedStateName = "Closed";
    private const string CloseTriggerName = "Close";
    private const string OpenStateName = "Open";
    private const string OpenTriggerName = "Open";

    private Animator _animator;
    private CanvasGroup _cgroup;

    private Animator Anim { get { return _animator ?? (_animator = GetComponent<Animator>()); } }
    private CanvasGroup CanvasGroup { get { return _cgroup ?? (_cgroup = GetComponent<CanvasGroup>()); } }

    public TweenRectPosition GetTweenRectPosition(Transition t)
    {
        // The curve's time range matches the duration, so it maps 0 to 0.5 seconds onto values 0
        // to 1.
        float duration = 0.5f;
        var tween = gameObject.AddComponent<TweenRectPosition>();
        tween.Direction = TweenDirection.Forward;
        tween.Duration = duration;
        tween.TweenAnimation = AnimationCurve.EaseInOut(0, 0, duration, 1);
        
        //Set Animation direction
        float width = GetComponent<RectTransform>().rect.width;
        switch (t)
        {
                // None, MoveIn, PopUp and Fade leave From and To at the component's defaults.
                case Transition.None:
                case Transition.MoveIn:
                    break;
                case Transition.MoveInFromLeft:
                    tween.From = new Vector2(-width, 0);
                    tween.To = new Vector2(0, 0);
                    break;
                case Transition.MoveInFromRight:
                    tween.From = new Vector2(width, 0);
                    tween.To = new Vector2(0, 0);
                    break;
                case Transition.MoveOutToLeft:
                    tween.To = new Vector2(-width, 0);
                    tween.From = new Vector2(0, 0);
                break;
                case Transition.MoveOutToRight:
                    tween.From = new Vector2(0, 0);
                    tween.To = new Vector2(width, 0);
                    break;
                case Transition.PopUp:
                case Transition.Fade:
                    break;
                default:
                throw new ArgumentOutOfRangeException("t", t, null);
        }

        return tween;
    }

    /// <summary>
    /// Slides by animating anchors rather than position: From and To set anchorMin and anchorMax in
    /// the parent's normalized space.
    /// </summary>
    public TweenAnchor GetTweenAnchor (Transition t)
    {
        var tween = gameObject.AddComponent<TweenAnchor>();
        tween.Direction = TweenDirection.Forward;
        tween.Duration = 0.5f;
        tween.TweenAnimation = AnimationCurve.EaseInOut(0, 0, 0.3f, 1);

        //Set Animation direction
        switch (t)
        {
            case Transition.None:
            case Transition.MoveIn:
                break;
            case Transition.MoveInFromLeft:
                // The anchors start collapsed onto the left edge (both x values at 0) and widen to
                // fill the parent.
                tween.From = new Anchor() {Max = new Vector2(0, 1), Min = new Vector2(0, 0)};
                tween.To = new Anchor() {Max = new Vector2(1, 1), Min = new Vector2(0, 0)};
                break;
            case Transition.MoveInFromRight:
                // The anchors start collapsed onto the right edge (both x values at 1) and widen
                // leftward to fill the parent.
                tween.From = new Anchor() {Max = new Vector2(1, 1), Min = new Vector2(1, 0)};
                tween.To = new Anchor() {Max = new Vector2(1, 1), Min = new Vector2(0, 0)};
                break;
            case Transition.MoveOutToLeft:
                tween.From = new Anchor() {Max = new Vector2(1, 1), Min = new Vector2(0, 0)};
                tween.To = new Anchor() {Max = new Vector2(0, 1), Min = new Vector2(0, 0)};
                break;
            case Transition.MoveOutToRight:
                tween.From = new Anchor() {Max = new Vector2(1, 1), Min = new Vector2(0, 0)};
                tween.To = new Anchor() {Max = new Vector2(1, 1), Min = new Vector2(1, 0)};
                break;
            case Transition.PopUp:
            case Transition.Fade:
                break;
            default:
                throw new ArgumentOutOfRangeException("t", t, null);
        }

        return tween;
    }

    #region Hackstuff

    /// <summary>
    /// Waits until layer 0 is out of any transition and its current state's normalizedTime exceeds
    /// 0.999, meaning that state has played through once, then calls onOpened.
    /// </summary>
    private IEnumerator OpenPanelDelayed(Action onOpened)
    {
        // OpenPanel already sets this trigger; setting it again before it is consumed leaves it
        // set just once.
        Anim.SetTrigger(OpenTriggerName);
        var openStateReached = false;
        while (!openStateReached)
        {
            if (!Anim.IsInTransition(0))
                openStateReached = Anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.999f;
            yield return null;
        }
        if (onOpened != null)
            onOpened();
    }

    /// <summary>
    /// Wait until animator state is closed then disable panel.
    /// </summary>
    private IEnumerator DisablePanelDelayed(bool destroy, Action onClosed)
    {
        while (!Anim.isInitialized) yield return null;

        // The loop above holds back this trigger until the Animator reports it is initialized.
        Anim.SetTrigger(CloseTriggerName);

        var closedStateReached = false;
        while (!closedStateReached)
        {
            // The state name is checked only outside transitions, so a blend into Closed counts
            // only once it completes.
            if (!Anim.IsInTransition(0))
                closedStateReached = Anim.GetCurrentAnimatorStateInfo(0).IsName(ClosedStateName);

            yield return new WaitForEndOfFrame();
        }

        // Rebind returns the Animator to its default state before the object is deactivated.
        Anim.Rebind();
        gameObject.SetActive(false);

        if (onClosed != null)
            onClosed();
    }

    /// <summary>
    /// Runs after the tween's duration; onClosed is invoked without a null check, so callers must
    /// pass one.
    /// </summary>
    private IEnumerator TweenAndClose(bool destroy, Action onClosed, float time)
    {
        yield return new WaitForSeconds(time);
        onClosed();

        if (destroy)
            Destroy(gameObject);
        else
            gameObject.SetActive(false);
    }


    private IEnumerator TweenAndOpen(Action onOpened, float time)
    {
        yield return new WaitForSeconds(time);
        if (onOpened != null)
            onOpened();
    }

    #endregion

    /// <summary>
    /// Closes the panel.
    /// </summary>
    public void ClosePanel(bool destroy, Action onClosed, Transition transition= Transition.None, float duration = 1f)
    {
        switch (transition)
        {
            case Transition.None:
                // onClosed runs before the object is destroyed or deactivated, and must not be
                // null here.
                onClosed();
                if (destroy)
                    Destroy(gameObject);
                else
                    gameObject.SetActive(false);
                break;
            case Transition.MoveIn:
                StartCoroutine(DisablePanelDelayed(destroy, onClosed));
                break;
            case Transition.MoveInFromLeft:
            case Transition.MoveInFromRight:
            case Transition.MoveOutToLeft:
            case Transition.MoveOutToRight:
            {
                TweenRectPosition tween = GetTweenRectPosition(transition);
                tween.Play();
                StartCoroutine(TweenAndClose(destroy, onClosed, tween.Duration));
            }
                break;
            case Transition.PopUp:
                // On close, PopUp only logs an error: no callback runs and the panel stays open.
                Debug.LogError("Dont use in animatinos to close panels");
                break;
            case Transition.Fade:
                // Fades over a fixed 3 seconds and leaves the object active with alpha 0.
                StartCoroutine(FadeOut(3f,onClosed));
                break;

            default:
                throw new ArgumentOutOfRangeException("transition", transition, null);
        }
    }

    /// <summary>
    /// Alpha follows an ease-in-out curve from 1 down to 0; with duration 3, alpha is 0.5 at 1.5
    /// seconds. The Animator stays off during the fade and is enabled again after the callback.
    /// </summary>
    private IEnumerator FadeOut(float duration, Action callback)
    {
        Anim.enabled = false;
        var startTime = Time.time;
        var curve = AnimationCurve.EaseInOut(0, 1, duration, 0);

        while ((Time.time - startTime) < duration)
        {
            CanvasGroup.alpha = curve.Evaluate(Time.time - startTime);
            yield return null;
        }

        // Pins alpha at exactly 0, since the last frame inside the loop stops short of the
        // duration.
        CanvasGroup.alpha = 0;

        if (callback != null)
            callback();

        Anim.enabled = true;
    }

    private IEnumerator FadeIn(float duration, Action callback)
    {
        Anim.enabled = false;
        var startTime = Time.time;

        while ((Time.time - startTime) < duration)
        {
            // InverseLerp rises linearly: 0.25 seconds into a 1-second fade gives alpha 0.25.
            CanvasGroup.alpha = Mathf.InverseLerp(0, duration, (Time.time - startTime));
            yield return null;
        }

        CanvasGroup.alpha = 1;

        if (callback != null)
            callback();

        Anim.enabled = true;
    }


    /// <summary>
    /// Opens the panel.
    /// </summary>
    public void OpenPanel(Action onOpened = null, Transition transition = Transition.None, float duration = 1f)
    {
        // Fade opens like PopUp, with a fade-in.
        switch (transition)
        {
            case Transition.None:
                if (onOpened != null)
                    onOpened();
                break;
            case Transition.MoveIn:
                Anim.SetTrigger(OpenTriggerName);
                StartCoroutine(OpenPanelDelayed(onOpened));
                break;
            case Transition.MoveInFromLeft:
            case Transition.MoveInFromRight:
            case Transition.MoveOutToLeft:
            case Transition.MoveOutToRight:
            {
                TweenRectPosition tween = GetTweenRectPosition(transition);
                tween.Play();
                StartCoroutine(TweenAndOpen(onOpened, tween.Duration));
            }
                break;
            case Transition.PopUp:
            case Transition.Fade:
                // FadeIn also disables the Animator and enables it again after onOpened; PopUp and
                // Fade open the same way, always over 1 second.
                Anim.enabled = false;
                StartCoroutine(FadeIn(1f, onOpened));
                break;
            default:
                throw new ArgumentOutOfRangeException("transition", transition, null);
        }
    }
}
