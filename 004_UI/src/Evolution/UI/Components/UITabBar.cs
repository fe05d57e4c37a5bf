using UnityEngine;

namespace Evolution.UI.Components
{
    /// <summary>
    /// The parent of UITabs: a click on a tab raises TabChangedEvent with its index; StartIndex is raised on Start.
    /// </summary>
    public class UITabBar : MonoBehaviour
    {
        public int StartIndex;
        public TabChangedEvent TabChangedEvent = new TabChangedEvent();

        private void Start()
        {
            foreach (var tab in GetComponentsInChildren<UITab>(true))
                tab.Clicked += TabChangedEvent.Invoke;
            TabChangedEvent.Invoke(StartIndex);
        }
    }
}
