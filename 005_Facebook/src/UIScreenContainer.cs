/*
 * Holds one UI prefab for a set of screens and shows or hides it when the screen manager asks. On
 * Start it registers with IScreenManager. Show creates the instance on first use and plays its
 * ITransition if it has one. Hide plays the close transition, deactivates the instance, and
 * destroys it unless the manager's current screen is one it should stay cached in.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Evolution;
using Evolution.Common;
using Evolution.UI;
using UnityEngine;

public class UIScreenContainer : MonoBehaviour {

    bool _applicationIsQuitting = false;

    /// <summary>
    /// What screens should this container hold
    /// </summary>
    [EnumFlag("Screen Mask")]
    public UIScreen screen;
    /// <summary>
    /// The prefab that should be placed in the container
    /// </summary>
    public GameObject prefab;


    private GameObject _instance;

    private bool _isCurrentlyActive;

    [EnumFlag("Cache Screen in")]
    public UIScreen CacheScreenIn;

    void Start()
    {
        Singleton<ServiceContainer>
            .Instance
            .GetService<IScreenManager>()
            .Register(this);
    }

    /// <summary>
    /// Show this container on the screen
    /// </summary>
    public void Show(Action onShown = null, Transition transitionType = Transition.Default)
    {
        // With no prefab this logs and returns without invoking onShown.
        if (prefab == null)
        {
            Debug.LogError("UISCREENCONTAINER: Unable to instantiate prefab. Did you forget to assign the prefab?");
            return;
        }

		// Unity's null check is also true after Destroy, so a container that was hidden without
		// caching is instantiated again on the next Show.
		if (_instance == null)
		{
            _instance = GameObject.Instantiate(prefab);
            // Passing false for worldPositionStays keeps the prefab's local layout under the
            // container.
            _instance.transform.SetParent(transform, false);
		}

        _instance.SetActive(true);

        if (_instance.GetInterface<ITransition>() != null)
            _instance.GetInterface<ITransition>()
                     .OpenPanel(() =>
                     {
                         // OnViewDidAppear is broadcast only on this path; an instance without
                         // ITransition calls onShown at once, with no broadcast.
                         new Task(BroadcastViewDidApearAfterAwake(), autostart: true);

                         if (onShown != null)
                             onShown();
                     }, transitionType, 1);
        else if (onShown != null)
            {
                onShown();
            }
    }

    /// <summary>
    /// True when every bit of uiScreen is in the mask. Example: mask A | B matches A and A | B, but
    /// not A | C.
    /// </summary>
    public bool IsMyScreen(UIScreen uiScreen)
    {
		return (screen & uiScreen) == uiScreen;
    }

    public IEnumerator BroadcastViewDidApearAfterAwake()
    {
        yield return new WaitForEndOfFrame();
        BroadcastMessage("OnViewDidAppear", screen, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Hide the container from the screen
    /// </summary>
    public void Hide(Action onHidden = null, Transition transitionType = Transition.Default )
    {
		if (_instance != null && _instance.GetInterface<ITransition>() != null)
		{
			_instance.GetInterface<ITransition>()
						.ClosePanel(false
						, () =>
						{
						    if (_instance != null)
						    {
						        _instance.SetActive(false);
						    }

							if (onHidden != null)
							{
								onHidden();
							}

                            // ChangeScreen sets Current before hiding, so this tests the
                            // destination screen. HasFlag needs all CacheScreenIn bits, and a zero
                            // CacheScreenIn always matches, so that instance is never destroyed
                            // here.
                            if(!Singleton<ServiceContainer>.Instance.GetService<IScreenManager>().Current.Value.HasFlag(CacheScreenIn))
                                Destroy(_instance);
							
						}, transitionType);
		}
		else
		{
            if (_instance != null)
            {
		        _instance.SetActive(false);
            }

            if (onHidden != null)
			{
				onHidden();
			}

            if (!Singleton<ServiceContainer>.Instance.GetService<IScreenManager>().Current.Value.HasFlag(CacheScreenIn))
				Destroy(_instance);
		}
    }


    void OnDestroy()
    {
        if (_applicationIsQuitting)
        {
            return;
        }

    }

    private void OnApplicationQuit()
    {
        _applicationIsQuitting = true;
    }
}
