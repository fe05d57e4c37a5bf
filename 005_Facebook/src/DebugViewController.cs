using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using Evolution;
using Evolution.UI;
using UnityEngine;

/// <summary>
/// Disply <see cref="UIScreen"/> in the editor inspector window.
/// </summary>
public class DebugViewController : MonoBehaviour {
    
    /// <summary>
    /// Current displayed screen.
    /// </summary>
    public UIScreen CurrentUIScreen;

    /// <summary>
    /// Service for getting the current <see cref="UIScreen"/>
    /// </summary>
    private IScreenManager _screenManager;

    /// <summary>
    /// Get the UIScreen.
    /// </summary>
    private void Update() {
        // The screen manager may not be registered when this starts, so the lookup is retried
        // every frame until HasService reports it. After that the cached instance is reused.
        if (_screenManager == null && ServiceLocator.Instance.HasService<IScreenManager>()) {
            _screenManager = ServiceLocator.Instance.GetService<IScreenManager>();
        }

        if (_screenManager != null) {
            CurrentUIScreen = _screenManager.Current.Value;
        }
    }
}
