// Stand-in for the Unity engine (UnityEngine.UI): UI controls that hold their state and raise their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Material _material;
        public Color color { get; set; } = Color.white;
        public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum Origin360 { Bottom, Right, Top, Left }

        private float _fillAmount = 1f;
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public int fillOrigin { get; set; }
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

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
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        private Text _captionText;
        private int _value;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        // Without an assigned one, a child "Label" is created (as the default Dropdown has).
        public Text captionText
        {
            get { return _captionText != null ? _captionText : (_captionText = InputField.ChildText(this, "Label")); }
            set { _captionText = value; }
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

    public class ScrollRect : UIBehaviour
    {
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}
