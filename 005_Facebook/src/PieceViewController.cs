using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using System;
using Evolution.UI;
using Foundation.Databinding;
using KamisadoCore.AI;
using KamisadoCore.Controller;
using UnityEngine;
using UnityEngine.EventSystems;
using Evolution;
using Evolution.Common;
using Evolution.Interfaces;

/// <summary>
/// Draws one board piece, tracks its selection and can run a one-shot push callback when clicked.
/// </summary>
[Serializable]
public class PieceViewController : MonoBehaviour, IPointerClickHandler, ISelectHandler, IDeselectHandler
{
    #region Serialized (re-)setable properties

    [SerializeField]
    public PieceSpriteCollection WhiteSprites;
    [SerializeField]
    public PieceSpriteCollection BlackSprites;

    public SpriteRenderer ColorBlindIconRederer;
    #endregion

    #region Behavior
    public bool ColorBlindSupport;
    /// <summary>
    /// Behavior to use when the piece got clicked
    /// </summary>
    private Action<KamisadoCore.Model.Position> _onClickedPushMove;

    /// <summary>
    /// Whether the pice is selected or not
    /// </summary>
    private bool _selected;

    /// <summary>
    /// Reference to the BoardController
    /// </summary>
    private BoardViewController _boardViewController;

    public Animator PieceAnimator;

    /// <summary>
    /// BaseSortingLayer = 4
    /// value is set in the inspector. Base upon which the viewcontroller
    /// should add the various orders, e.g. in which to show the piece if 
    /// its beeing hovered, over or below the second set of animations
    /// </summary>
    public int BaseSortingLayer = 4;

    /// <summary>
    /// Called when the selection changed.
    /// </summary>
    private Action<KamisadoCore.Model.Piece, bool> _onSelectionChanged;
    private IAudioService _audioService;
    private ILocalKeyValueStore _keyValueStore;

    #endregion // private fields

    #region fields

    [SerializeField]
    public KamisadoCore.Model.Piece _piece;
    #endregion // fields

    #region properties

    public KamisadoCore.Model.Piece Piece
    {
        get { return _piece; }
        set
        {
            // removed event handler to upgrade changed
            if (_piece != null)
            {
                _piece.GotUpgrade -= PieceOnGotUpgrade;
            }

            _piece = value;
            // Assigning null throws here, since the handler is attached without a null check.
            _piece.GotUpgrade += PieceOnGotUpgrade;
            UpdateVisual();
        }
    }
    #endregion

    /// <summary>
    /// Invoked when the upgrade of the piece changed.
    /// </summary>
    private void PieceOnGotUpgrade()
    {
        UpdateVisual();
    }

    #region IPiecePresenter implementation

    /// <summary>
    /// Indicate if the piece selected and needs to display it to the user. Changing this property programatically 
    /// might lead of out of sync visuals if the underlying event set is not triggered manually.
    /// If the value gets set to true, the selection changed callback gets invoked.
    /// </summary>
    /// <value><c>true</c> if piece is selected, <c>false</c> otherwise.</value>
    public bool Selected
    {
        get
        {
            return _selected;
        }
        set
        {
            // The selection callback fires only on select, never on deselect.
            if (value == true)
            {
                _onSelectionChanged(Piece, value);
            }

            _selected = value;

            PieceAnimator.SetBool("Selected", value);

            UpdateVisual();
            
            // The push sound plays on every assignment, including deselection.
            _audioService.PlayEffect(SoundLibrary.Instance.GetSound(SoundType.Push), 1f, 1f);
        }
    }

    /// <summary>
    /// Used in the tutorial to reset the VisualPieceSelected.
    /// As soon as the board get's it's first input, the piece is 
    /// reset and now represented as Selected
    /// </summary>
    /// <value><c>true</c>.</value>
    public void SetVisualSelected(bool value)
    {
        PieceAnimator.SetBool("Selected", value);
        _audioService.PlayEffect(SoundLibrary.Instance.GetSound(SoundType.Push), 1f, 1f);
       
        UpdateVisual();
    }

    #endregion

    #region Unity event functions
    public SpriteRenderer PieceRenderer;

    public SpriteRenderer UpgradeRenderer;
    /// <summary>
    /// Depth follows board height: y from 0 to 10 maps to z from 0 to 1, e.g. y=5 gives z=0.5,
    /// negated when the board is turned.
    /// </summary>
    private void LateUpdate()
    {
        var pos = transform.localPosition;
        transform.localPosition = new Vector3(pos.x, pos.y, Mathf.InverseLerp(0, 10, pos.y) * (MonoSingleton<BoardViewController>.Instance.TurnBoard ? -1 : 1));
    }
    
    /// <summary>
    /// Called on Awake.
    /// </summary>
    private void Awake()
    {
        _audioService = ServiceLocator.Instance.GetService<IAudioService>();
        _keyValueStore = ServiceLocator.Instance.GetService<ILocalKeyValueStore>();
        // Subscribing keeps colour-blind support in step with the options screen; OnDestroy must
        // unsubscribe.
        _keyValueStore.ValueChanged += OnKeyValueChanged;
        
        ColorBlindSupport = false;
        // get Setting Value
        string value;
        if (_keyValueStore.TryGetValue(OptionsViewModel.SettingsGroupKey,
            OptionsViewModel.UseColorBlindModeMemberName, out value))
        {
            // bool.Parse accepts only "True"/"False" (case-insensitive); other stored text throws
            // here, unlike the guarded handler below.
            ColorBlindSupport = bool.Parse(value);
        }
    }

    private void OnDestroy()
    {
        _keyValueStore.ValueChanged -= OnKeyValueChanged;
    }
    
    private void OnKeyValueChanged(string group, string key, string value)
    {
        if (group != OptionsViewModel.SettingsGroupKey)
        {
            return;
        }

        if (key != OptionsViewModel.UseColorBlindModeMemberName)
        {
            return;
        }
            
        try
        {
            ColorBlindSupport = bool.Parse(value);
            ColorBlindIconRederer.gameObject.SetActive(ColorBlindSupport);
        }
        catch (Exception ex)
        {
            Debug.LogError("Caught exception: " + ex);
        }
    }
    #endregion

    #region public methods

    /// <summary>
    /// Piece is assigned last because its setter calls UpdateVisual, which needs the sprites and
    /// renderers already set.
    /// </summary>
    public void Initialise(KamisadoCore.Model.Piece piece, Action<KamisadoCore.Model.Piece, bool> onSelectionChanged, BoardViewController boardViewController)
    {
        _boardViewController = boardViewController;
        
        _onSelectionChanged = onSelectionChanged;
        
        Piece = piece;
    }
    #endregion

    [Serializable]
    public struct PieceSpriteCollection
    {
        public Sprite PieceSprite;
        public Sprite SumoSprite;
        public Sprite DSumoSprite;
        public Sprite TSumoSprite;
        public Sprite QSumoSprite;
    }

    #region private methods

    /// <summary>
    /// Updates the visual based upon the value of Piece.Sumoness
    /// </summary>
    private void UpdateVisual()
    {
        var sprites = _piece.BelongsToBlack ? BlackSprites : WhiteSprites;
        PieceRenderer.sprite = sprites.PieceSprite;
        
        // Sumoness 0 clears the upgrade sprite and 1 to 4 pick the matching sprite; any other
        // value returns before the colour and icon are updated.
        switch (_piece.Sumoness)
        {
            case 0:
                UpgradeRenderer.sprite = null;
                break;
            case 1:
                UpgradeRenderer.sprite = sprites.SumoSprite;
                break;
            case 2:
                UpgradeRenderer.sprite = sprites.DSumoSprite;
                break;
            case 3:
                UpgradeRenderer.sprite = sprites.TSumoSprite;
                break;
            case 4:
                UpgradeRenderer.sprite = sprites.QSumoSprite;
                break;
            default:
                return;
        }
        
        PieceRenderer.material.SetColor("_ChromaColor", _piece.Color.UnityColor());
        ColorBlindIconRederer.sprite = ColorLib.Instance.GetSprite(_piece.Color);
        ColorBlindIconRederer.gameObject.SetActive(ColorBlindSupport);
    }

    /// <summary>
    /// Check wether the piece belongs to the active (human) player.
    /// </summary>
    /// <returns></returns>
    private bool PieceBelongsToActivePlayer()
    {
        return _boardViewController.Game.Board.IsBlacksTurn == _piece.BelongsToBlack;
    }

    #endregion // private methods
    

    #region pointer event handlers
    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log("Clicked on: " + Piece + " _ OnClickPossibel:" + (_onClickedPushMove != null) );
        if (_boardViewController.AllowInput == false)
        {
            return;
        }

        // Is there an action to execute if clicking on the piece?
        if (_onClickedPushMove != null)
        {
            // The callback is cleared before it runs so it fires at most once, even if the
            // callback triggers another click.
            var behavior = _onClickedPushMove;
            _onClickedPushMove = null;
            behavior(Piece.Position);
        }

        // The push callback above still runs when pieces are blocked; only selecting a piece is
        // stopped.
        if (MonoSingleton<BoardViewController>.Instance.BlockPieces)
        {
            Debug.LogWarning("Pieces are blocked. This can happen in a tutorial");
            return;
        }

        // Only a piece of the player on turn can be selected, and only while no piece is forced to
        // move.
        if (PieceBelongsToActivePlayer() && _boardViewController.Game.Board.PieceToMove == null)
        {
            eventData.selectedObject = gameObject;
        }
        else
        {
            Debug.Log("Not Players Piece: " + _piece);
        }
    }
    #endregion //pointer event handlers

    #region select event handlers
    public void OnSelect(BaseEventData eventData)
    {
        Debug.Log("OnSelectCalled in : " + name);
        Selected = true;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        _onClickedPushMove = null;
        Selected = false;
    }

    /// <summary>
    /// Resets the behavior that should get executed on click it the current piece. This might be the case
    /// if the player selects an other piece.
    /// </summary>
    public void ResetPushMoveHighlight()
    {
        _onClickedPushMove = null;
    }

    public void CanBeTargetedByPush(Action<KamisadoCore.Model.Position> fieldSelected)
    {
        Debug.Log("Set OnClickPushMove: " + Piece );
        _onClickedPushMove = fieldSelected;
    }
    #endregion
}
