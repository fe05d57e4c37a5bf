/*
 * A tab finds its index among the children of the nearest UITabBar above it and reports each click
 * with that index. Its selected flag starts from the bar's StartIndex and then follows the bar's
 * TabChangedEvent. Update never sets the color outright; it eases the Graphic's color toward
 * Selected or Unselected every frame.
 */
using System;
using Evolution.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Evolution.UI.Components
{
    public class UITab : MonoBehaviour, ITab, IClickable
    {
        public Color Selected;
        public Color Unselected;
        public int Index { get; private set; }

        private UnityEngine.UI.Graphic _image;
        private bool _isSelected;
        private Action<int> _clicked;

        public void OnClick()
        {
            if (_clicked != null) _clicked(Index);
        }

        public event Action<int> Clicked
        {
            add { _clicked += value; }
            remove { _clicked -= value; }
        }

        private void Awake()
        {
            var tabBar = GetComponentInParent<UITabBar>();
            // Index is the position of the bar's direct child that is this tab or holds it; with
            // no bar above, it is -1.
            Index = tabBar != null ? GetSiblingIndexRelativeTo(tabBar.transform, transform) : -1;
            _image = GetComponent<UnityEngine.UI.Graphic>();

            if (tabBar != null)
            {
                _isSelected = tabBar.StartIndex == Index;
                tabBar.TabChangedEvent.AddListener(OnTabChanged);
            }
            // The starting color is set at once, so the first frame does not fade in.
            _image.color = _isSelected ? Selected : Unselected;
        }

        private void OnTabChanged(int selectedIndex)
        {
            _isSelected = selectedIndex == Index;
        }

        private void Update()
        {
            // The blend factor is deltaTime*3; at 60 fps that is 0.05, so each frame closes 5% of
            // the remaining gap and the color approaches its target without an abrupt switch.
            _image.color = Color.Lerp(_image.color, _isSelected ? Selected : Unselected, Time.deltaTime * 3f);
        }

        private int GetSiblingIndexRelativeTo(Transform t, Transform toFind)
        {
            for (var i = 0; i < t.childCount; i++)
            {
                var child = t.GetChild(i);

                // Same child
                if (child == toFind) return i;

                // Is child of child
                if (toFind.IsChildOf(child))
                    return i;
            }
            // Reached only when toFind is neither a child of t nor below one.
            return -1;
        }
    }
}
