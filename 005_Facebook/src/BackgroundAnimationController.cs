/*
 * Fires an animator trigger named after the given screen on the object tagged
 * InteractiveBackground, and logs a warning instead of throwing when that object or its Animator
 * is missing.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class BackgroundAnimationController : MonoBehaviour
{
    private GameObject BGObject;

    public void SetTriggerOnAnimator(UIScreen screen)
    {
        try
        {
            BGObject = GameObject.FindGameObjectWithTag("InteractiveBackground");
            BGObject.GetComponent<Animator>().SetTrigger(screen.ToString());
        }
        catch(Exception e)
        {
            Debug.LogWarning("Interactive Bg coundnt be found or nanuiaor on it: " + e);
        }
    }
}
