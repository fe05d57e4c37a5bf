// Stand-in for the Unity engine (UnityEngine.UI): UI controls that hold their state and raise their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// UI controls that only hold their values, with nothing drawn or clicked. InputField and
    /// Dropdown create a child label on first use when none is assigned. A changed Dropdown value
    /// updates that label and raises onValueChanged.
    /// </summary>
    public abstract class Graphic : MonoBehaviour
    {
        private Material _material;
        public Color color { get; set; } = Color.white;
        public Material material { get { return _material ?? (_material = new Material()); } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public enum Type { Filled = 3 }
        public enum FillMethod { Radial360 = 4 }
        public enum Origin360 { Right = 1 }

        private float _fillAmount = 1f;
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public int fillOrigin { get; set; }
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable { }

    public class InputField : Selectable
    {
        private Text _textComponent;
        private string _text = "";

        // Without an assigned one, a child "Text" label is created (as the default InputField has).
        public Text textComponent
        {
            get { return _textComponent != null ? _textComponent : (_textComponent = ChildText(this, "Text")); }
            set { _textComponent = value; }
        }

        public string text
        {
            get { return _text; }
            set
            {
                _text = value ?? "";
                textComponent.text = _text;
            }
        }

        internal static Text ChildText(Component owner, string name)
        {
            var t = owner.transform.Find(name);
            var label = t != null ? t.GetComponent<Text>() : null;
            if (label != null) return label;
            var go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            return go.AddComponent<Text>();
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        private Text _captionText;
        private int _value;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        // Settable, so that Instantiate copies the event with the listeners wired in the prefab.
        public DropdownEvent onValueChanged { get; private set; } = new DropdownEvent();

        // Without an assigned one, a child "Label" is created (as the default Dropdown has).
        public Text captionText
        {
            get { return _captionText != null ? _captionText : (_captionText = InputField.ChildText(this, "Label")); }
        }

        // Setting a new value shows the option's text and raises onValueChanged.
        public int value
        {
            get { return _value; }
            set
            {
                int v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (v == _value) return;
                _value = v;
                if (options.Count > 0) captionText.text = options[v].text;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        /// <summary>
        /// Only stored here, while Unity moves the scroll content to match.
        /// </summary>
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}
