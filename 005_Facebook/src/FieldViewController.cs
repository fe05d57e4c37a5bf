using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using System;
using Evolution;
using Evolution.Interfaces;
using KamisadoCore.Model;
using UnityEngine;
using UnityEngine.EventSystems;
using Color = KamisadoCore.Model.Color;


/// <summary>
/// Represents a single field.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(Animator))]
public class FieldViewController : MonoBehaviour, IPointerClickHandler {
    /// <summary>
    /// Local Key-Value constants.
    /// </summary>
    private const string UseColorBlindMode = "UseColorBlindMode";
    /// <summary>
    /// Both keys are read from the "SETTINGS" group in Initialise and in OnValueChanged. Renaming
    /// one changes which stored setting the field follows.
    /// </summary>
    private const string UsePreview = "UsePreview";

    /// <summary>
    /// Animation state.
    /// </summary>
    private bool _active, _animateField;

    /// <summary>
    /// Own animator. Backing field
    /// </summary>
    private Animator _animator;

    /// <summary>
    /// Field has color attribute to display and to determine legal moves. Backing field
    /// </summary>
    private Color _color = Color.White;

    /// <summary>
    /// Action that is called by OnPointerClick.
    /// </summary>
    public Action<Position> _fieldSelected;

    /// <summary>
    /// Service to get local storage content from.
    /// </summary>
    private ILocalKeyValueStore _keyValueStore;

    /// <summary>
    /// Derived from <see cref="Color"/>
    /// </summary>
    public UnityEngine.Color UnityColor;

    /// <summary>
    /// Position of this field.
    /// </summary>
    public Position Position;

    /// <summary>
    /// Tutorial mode animates every field, that has not been clicked yet.
    /// </summary>
    private bool _tutorialMode;

    /// <summary>
    /// There must be a sprite renderer to display the icon in color blind mode.
    /// </summary>
    public SpriteRenderer ColorBlindIconRenderer;

    /// <summary>
    /// User setting from local storage that activates this bool. <see cref="OnValueChanged"/> for updated values.
    /// </summary>
    public bool ShowColorBlindHelp;

    /// <summary>
    /// Preview potential moves.
    /// </summary>
    private bool _showMovePreview;

    /// <summary>
    /// Callback when field is being clicked.
    /// </summary>
    /// <param name="eventData">Pointer event data.</param>
    public void OnPointerClick(PointerEventData eventData) {
        // Only fields marked Active forward clicks. _fieldSelected is assigned in Initialise,
        // which must run first.
        if (_active) {
            _fieldSelected.Invoke(Position);
        }
        else {
            Debug.Log("No possible move field: " + Position);
        }
    }

    /// <summary>
    /// Get/Set own <see cref="Animator"/>. Backing field.
    /// </summary>
    public Animator Animator {
        get { return _animator ?? (_animator = GetComponent<Animator>()); }
    }

    /// <summary>
    /// Field might be active and might animate. <see cref="AnimateField"/>
    /// </summary>
    public bool Active {
        get { return _active; }
        set {
            // The animation runs only when the field is a legal target and move preview is on.
            // _active is set either way, so clicks still work with preview off.
            Animator.SetBool("Active", value && ShowMovePreview);
            _active = value;
        }
    }

    /// <summary>
    /// Gets and sets the <see cref="_tutorialMode"></see>
    /// </summary>
    public bool AnimateFieldTutorialMode {
        get { return _tutorialMode; }
        set {
            Animator.SetBool("TutorialMode", value);
            _tutorialMode = value;
        }
    }

    /// <summary>
    /// Get/Set <see cref="_animateField"/>
    /// </summary>
    public bool AnimateField {
        get { return _animateField; }
        set {
            // This writes the same "Active" animator flag as Active and ShowMovePreview, so
            // whichever setter runs last decides the animation.
            Animator.SetBool("Active", value);
            _animateField = value;
        }
    }

    /// <summary>
    /// Get/Set Color and derive UnityColor.
    /// </summary>
    public Color Color {
        get { return _color; }
        set {
            _color = value;
            UnityColor = ColorExtensions.UnityColor(_color);
            // Requires a SpriteRenderer on this object and an assigned ColorBlindIconRenderer;
            // without either, setting Color throws.
            GetComponent<SpriteRenderer>().color = UnityColor;
            ColorBlindIconRenderer.sprite = ColorLib.Instance.GetSprite(_color);
        }
    }

    /// <summary>
    /// User setting from local storage that activates this bool to show potential legal moves. Setting reacts when animation is running.<see cref="OnValueChanged"/> for updated values.<br />
    /// </summary>
    public bool ShowMovePreview {
        get { return _showMovePreview; }
        set {
            _showMovePreview = value;
            // A changed setting affects only fields that are currently active. Inactive fields
            // apply it the next time Active is set.
            if (_active) {
                Animator.SetBool("Active", value);
            }
        }
    }


    /// <summary>
    /// Get services and subscribe to setting changes.
    /// </summary>
    private void Awake() {
        _keyValueStore = ServiceLocator.Instance.GetService<ILocalKeyValueStore>();
        _keyValueStore.ValueChanged += OnValueChanged;
    }

    /// <summary>
    /// Match setting key to correct property.
    /// </summary>
    /// <param name="group">Key group.</param>
    /// <param name="key">Key name.</param>
    /// <param name="value">New value.</param>
    private void OnValueChanged(string group, string key, string value) {
        // Changes in any group other than "SETTINGS" are ignored.
        if (group != "SETTINGS") {
            return;
        }
        // bool.Parse accepts only "true" or "false" (case-insensitive, trimmed). Any other value
        // is logged and leaves the previous setting in place.
        try {
            switch (key) {
                case UseColorBlindMode:
                    ShowColorBlindHelp = bool.Parse(value);
                    ColorBlindIconRenderer.gameObject.SetActive(ShowColorBlindHelp);
                    break;
                case UsePreview:
                    ShowMovePreview = bool.Parse(value);
                    break;
            }
        }
        catch (Exception e) {
            Debug.LogError("Caught exception: " + e);
        }
    }

    /// <summary>
    /// Unsubscribe from local storage events.
    /// </summary>
    private void OnDestroy() {
        // The store keeps a reference to this handler, so it must be removed to stop callbacks to
        // a destroyed field.
        _keyValueStore.ValueChanged -= OnValueChanged;
    }

    /// <summary>
    /// Sets color and position and reads the available settings.
    /// </summary>
    /// <param name="color">Field color.</param>
    /// <param name="position">Field position.</param>
    /// <param name="fieldSelected">BoardView method.</param>
    public void Initialise(Color color, Position position, Action<Position> fieldSelected) {
        _fieldSelected = fieldSelected;
        Position = position;
        // The Color setter also assigns the color-blind sprite, so this needs
        // ColorBlindIconRenderer set.
        Color = color;
        // Active is cleared before the preview setting is read, so ShowMovePreview below does not
        // start the animation.
        Active = false;
        ShowColorBlindHelp = false;
        string value;
        if (_keyValueStore.TryGetValue("SETTINGS", UseColorBlindMode, out value)) {
            // Unlike OnValueChanged, there is no catch here. A stored value that bool.Parse
            // rejects throws out of Initialise.
            ShowColorBlindHelp = bool.Parse(value);
        }
        ColorBlindIconRenderer.gameObject.SetActive(ShowColorBlindHelp);
        if (_keyValueStore.TryGetValue("SETTINGS", UsePreview, out value)) {
            // Without a stored value, ShowMovePreview keeps whatever it held before, which is
            // false on a new component.
            ShowMovePreview = bool.Parse(value);
        }
    }
}
