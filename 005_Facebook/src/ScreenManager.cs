/*
 * Switches the UI between screens and keeps a stack of past changes for going back. It shows every
 * registered container whose mask covers the target screen and hides the ones shown last.
 * ChangeScreen records the change, updates Current, runs the show and hide coroutines in the
 * requested order, and then replaces the visible list with the new screen's containers. GoBack
 * pops one record and replays it in reverse without pushing a new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evolution;
using Evolution.Common;
using Evolution.UI;
using Foundation.Databinding;
using Foundation.Tasks;

using UnityEngine;

using UnityTask = Foundation.Tasks.UnityTask;

public class ScreenManager : IScreenManager
{
    /// <summary>
    /// Record of one forward change; GoBack targets From and swaps and inverts the two transitions.
    /// </summary>
    public struct ScreenHistoryInfo
    {
        public UIScreen From;
        public UIScreen To;

        public Transition InTransition;
        public Transition OutTransition;

        public TransitionOrder PlaySynchroniously;

        public override string ToString()
        {
            return string.Format("From: {0}, To: {1}, InTransition: {2}, OutTransition: {3}", From, To, InTransition, OutTransition);
        }
    }

    private List<UIScreenContainer> _containers = new List<UIScreenContainer>();
    private List<UIScreenContainer> _visibleScreens = new List<UIScreenContainer>();

    public UIScreen startScreen = UIScreen.SplashScreen;

    public UIScreen currentScreen;

    private Stack<ScreenHistoryInfo> _history;

    public ScreenManager()
    {
        _history = new Stack<ScreenHistoryInfo>();

        Current = new Observable<UIScreen>(UIScreen.None);
    }

    public Observable<UIScreen> Current { get; set; }

    public Stack<ScreenHistoryInfo> History
    {
        get { return _history; }
    }

    private void Awake()
    {

    }

    private void Start()
    {
        ChangeScreen(startScreen, false ,Transition.FadeIn, Transition.FadeIn);
    }

	public void Register(UIScreenContainer container)
	{
		_containers.Add(container);
	}

    /// <summary>
    /// Peek on an empty Stack throws InvalidOperationException, so there must be at least one
    /// recorded change.
    /// </summary>
    public ScreenHistoryInfo Top()
    {
        return _history.Peek();
    }

    int _jobs = 0;
    public void ChangeScreen(UIScreen screen, bool dontPushOnStack = false, Transition inTrans = Transition.FadeIn, Transition outTrans = Transition.FadeIn, TransitionOrder playSynchronously = TransitionOrder.Synchronously)
	{
	    // Nothing is pushed for the very first change, while Current is still None, so GoBack
	    // never returns to an empty state.
	    if (Current.Value != UIScreen.None && !dontPushOnStack)
	    {
	        _history.Push(new ScreenHistoryInfo()
	        {
	            From = Current.Value,
	            To = screen,
	            InTransition = inTrans,
	            OutTransition = outTrans,
	            PlaySynchroniously = playSynchronously
	        });
	    }

	    Current.Value = screen;
        currentScreen = screen;
		// Snapshot of the target's containers taken now; it becomes the visible list once the
		// transitions are done.
		var newScreens = _containers.FindAll(x => x.IsMyScreen(screen));

		switch (playSynchronously)
        {
            // In_Out starts the show coroutine and chains the hide after it; Out_In chains them
            // the other way round.
            case TransitionOrder.In_Out:
                Debug.Log("Calling In Before Out Transition");
                UnityTask.RunCoroutine(ShowNextScreens(screen, inTrans))
                         .ContinueWith(task => new UnityTask(HideCurrentScreens(screen, outTrans)).Start())
                         .ContinueWith(x =>
                         {
                             _visibleScreens.Clear();
                             _visibleScreens = newScreens;
                         });
                break;
            case TransitionOrder.Out_In:
                UnityTask.RunCoroutine(HideCurrentScreens(screen, outTrans))
                         .ContinueWith(task => new UnityTask(ShowNextScreens(screen, inTrans)).Start())
                         .ContinueWith(x =>
                         {
                             _visibleScreens.Clear();
                             _visibleScreens = newScreens;
                         });
                break;
            // Both coroutines start at once, and the visible list is swapped only in the
            // continuation of the hide.
            case TransitionOrder.Synchronously:
                UnityTask.RunCoroutine(ShowNextScreens(screen, inTrans));
                UnityTask.RunCoroutine(HideCurrentScreens(screen, outTrans))
                         .ContinueWith(x =>
                         {
                             _visibleScreens.Clear();
                             _visibleScreens = newScreens;
                         });
                break;
            default:
                throw new ArgumentOutOfRangeException("playSynchronously", playSynchronously, null);
        }
    }

    /// <summary>
    /// Each container's Hide gets a callback that decrements the counter, and the coroutine yields
    /// one frame at a time until every callback has run; with no visible containers it ends at
    /// once.
    /// </summary>
    private IEnumerator HideCurrentScreens(UIScreen screen, Transition outTransition)
    {
        var jobs = 0;
        _visibleScreens.ForEach(x =>
        {
            jobs++;
            x.Hide(() => { jobs--; }, outTransition);
        });

        while (jobs > 0)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Uses the same counting scheme as HideCurrentScreens, over the containers whose mask includes
    /// the target screen.
    /// </summary>
    private IEnumerator ShowNextScreens(UIScreen screen, Transition inTransition)
    {
        var jobs = 0;

        _containers.FindAll(x => x.IsMyScreen(screen))
            .ForEach(x =>
            {
                jobs++;
                x.Show(() => { jobs--; }, inTransition);
            });


        while (jobs > 0)
        {
            yield return null;
        }
    }

    private IEnumerator CheckAndDelete(UIScreen screen, Transition inTransition)
    {
        while (_jobs > 0)
        {
            yield return null;
        }

        _containers.FindAll(x => x.IsMyScreen(screen))
            .ForEach(x =>
            {
                _visibleScreens.Add(x);
                x.Show(null,inTransition);
            });
    }


    /// <summary>
    /// An empty history makes this a no-op. Example: a forward change A to B with in FadeIn and out
    /// T is undone as a change to A with in T.Inverse() and out FadeIn.Inverse(), keeping the same
    /// order setting.
    /// </summary>
    public void GoBack()
    {
        if (_history.Count == 0)
            return;

        var previous = _history.Pop();
        
        Debug.Log(previous);
        ChangeScreen(previous.From, true, previous.OutTransition.Inverse(), previous.InTransition.Inverse(), previous.PlaySynchroniously);

        currentScreen = Current.Value;
    }

	/// <summary>
	/// Replaces the stack instead of emptying it, so a Stack obtained earlier from History still
	/// holds the old entries.
	/// </summary>
	public void Clear()
	{
		_history = new Stack<ScreenHistoryInfo>();
	}

	/// <summary>
	/// Removes the last record without changing screens; throws InvalidOperationException when the
	/// history is empty.
	/// </summary>
	public ScreenHistoryInfo Pop()
	{
		return _history.Pop();
	}
}
