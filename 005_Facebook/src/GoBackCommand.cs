/*
 * Goes back one screen on Invoke or on the Escape key, once per enable. When NeedsToBeActivated is
 * set, it waits for Activate instead.
 */
using Evolution;
using UnityEngine;

public class GoBackCommand : MonoBehaviour
{
    private bool _canInvoke;
    public bool NeedsToBeActivated;

    public void OnEnable()
    {
        if (!NeedsToBeActivated) _canInvoke = true;
    }

    public void Invoke()
    {
        if (!_canInvoke) return;

        // The flag is cleared first, so repeated presses in later frames do nothing.
        _canInvoke = false;
        Singleton<ServiceContainer>.Instance.GetService<IScreenManager>().GoBack();
    }

    internal void Activate()
    {
        _canInvoke = true;
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            Invoke();
    }
}
