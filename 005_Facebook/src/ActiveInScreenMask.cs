/*
 * Shows a child instance of a prefab only while the screen manager's current screen falls within
 * the Screen Mask flags. Start subscribes to screen changes and creates the child if none is
 * assigned. Each later change toggles the child, and OnDestroy unsubscribes unless the application
 * is quitting.
 */
using Evolution;
using Evolution.Common;
using UnityEngine;

public class ActiveInScreenMask : MonoBehaviour
{
    [EnumFlag("Cache Screen in")]
    public UIScreen CacheScreenIn;
    public GameObject _instance;
    private bool _applicationIsQuitting;
    public GameObject prefab;

    [EnumFlag("Screen Mask")]
    public UIScreen screen;

    void Start()
    {
        ServiceLocator<ServiceContainer>.Instance.GetService<IScreenManager>().Current.PropertyChanged += CurrentOnPropertyChanged;

        if (_instance == null)
        {
            // The child is created only when no instance was assigned in the inspector, and the
            // false argument keeps its local transform values under this object.
            _instance = Instantiate(prefab);
            _instance.transform.SetParent(transform, false);
        }

        // The child stays hidden until the first screen change arrives, even if the current screen
        // already matches the mask.
        _instance.SetActive(false);
    }

    private void CurrentOnPropertyChanged(UIScreen uiScreen)
    {
        _instance.SetActive(IsMyScreen(uiScreen));
    }

    public bool IsMyScreen(UIScreen uiScreen)
    {
        // True when every flag in uiScreen is also set in the mask. With mask A|B and screen B the
        // AND gives B, so the result is true, and a zero uiScreen always gives true.
        return (screen & uiScreen) == uiScreen;
    }

    private void OnDestroy()
    {
        if (_applicationIsQuitting)
        {
            // Unsubscribing is skipped once OnApplicationQuit has set the flag.
            return;
        }
        ServiceLocator<ServiceContainer>.Instance.GetService<IScreenManager>().Current.PropertyChanged -= CurrentOnPropertyChanged;
    }

    private void OnApplicationQuit()
    {
        _applicationIsQuitting = true;
    }
}
