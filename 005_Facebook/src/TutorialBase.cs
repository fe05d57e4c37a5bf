/*
 * Abstract base that turns the running board game into a guided tutorial. The constructor finds
 * the popup layer by tag and calls Initialize, which prepares the arrows, subscribes to game
 * events, puts the board in tutorial mode with pieces blocked and then calls the subclass's
 * StartTutorial. Subclasses show popups and arrows and call NextPossiblePlayerMove to allow one
 * prescribed move at a time. Because this runs inside the base constructor, StartTutorial executes
 * before any subclass constructor body, so fields assigned there are still unset.
 */
using System;
using System.Collections.Generic;
using Evolution;
using Evolution.UI.Popup;
using UnityEngine;
using UnityEngine.UI;
using KamisadoCore.Model.Interfaces;
using KamisadoCore.Serialization;
using KamisadoCore.Model;

// ReSharper disable InconsistentNaming

public abstract class TutorialBase : IDisposable
{
    private PlayerBase _currentPlayer;

    /// <summary>
    /// This is a field initializer, so the service is fetched before the constructor body runs; the
    /// cast requires the registered ILocalization to be a Localization.
    /// </summary>
    private readonly Localization _localization = (Localization)Singleton<ServiceContainer>.Instance.GetService<ILocalization>();
    private Transform _tutorialPopupLayer;
    private IPopup _currentPopup;

    protected int _currentTutorialPartCount;

    public TutorialBase()
    {
        _tutorialPopupLayer = GameObject.FindGameObjectWithTag("TutorialPopupLayer").transform;
        Initialize();
    }

    /// <summary>
    /// Initialisierungsmethoden für das Tutorial
    /// </summary>
    public void Initialize()
    {
        MonoSingleton<ArrowManager>.Instance.Initialize();
        _currentTutorialPartCount = 1;
        _currentPlayer = MonoSingleton<BoardViewController>.Instance.Game.ActivePlayer;
        // Each call to Initialize adds these handlers again, so calling it twice makes both
        // handlers run twice per event.
        MonoSingleton<BoardViewController>.Instance.Game.GameOver += OnGameOver;
        MonoSingleton<BoardViewController>.Instance.Game.ActivePlayerChanged += HandleActivePlayerChanged;
        MonoSingleton<BoardViewController>.Instance.Tutorial = BoardViewController.TutorialType.Tutorial;
        MonoSingleton<BoardViewController>.Instance.BlockPieces = true;
        StartTutorial();
    }

    /// <summary>
    /// Tutorial mode is cleared right away, but the board game is only stopped later, when the
    /// popup's button calls StopTutorial.
    /// </summary>
    private void OnGameOver(bool blackWon)
    {
        Clear();
        CreateGameOverPopup();
        MonoSingleton<BoardViewController>.Instance.Tutorial = BoardViewController.TutorialType.None;
    }

    private void Clear()
    {
        DestroyArrow();
    }

    /// <summary>
    /// Maps a board field to canvas units. WorldToViewportPoint gives 0..1 coordinates, which are
    /// then scaled by the canvas sizeDelta: for example, viewport (0.5, 0.25) on an 800 by 600
    /// canvas gives (400, 150). The z value is dropped on return.
    /// </summary>
    private Vector2 RelativeFieldPosition(int fieldX, int fieldY)
    {
        GameObject field = MonoSingleton<BoardViewController>.Instance.Fields[fieldX, fieldY].gameObject;
        List<Canvas> allCanvas = new List<Canvas>(UnityEngine.Object.FindObjectsOfType<Canvas>());
        // Uses the element at index 1 of the found canvases, so at least two canvases must exist.
        Canvas coutCanvas = allCanvas[1];
        RectTransform canvasRec = coutCanvas.GetComponent<RectTransform>();
        Vector3 canvasPos = Camera.main.WorldToViewportPoint(field.transform.position);
        canvasPos.x *= canvasRec.sizeDelta.x;
        canvasPos.y *= canvasRec.sizeDelta.y;

        return canvasPos;
    }

    protected void CreateArrow(int fieldX, int fieldY, ArrowManager.ArrowDirection direction)
    {
        Vector2 fieldLocalPos = RelativeFieldPosition(fieldX, fieldY);
        MonoSingleton<ArrowManager>.Instance.CreateArrow(fieldLocalPos, direction);
    }

    protected void DestroyArrow()
    {
        MonoSingleton<ArrowManager>.Instance.DestroyArrow();
    }

    protected void CreateGameOverPopup()
    {
        Dictionary<PopupElements, string> texts = new Dictionary<PopupElements, string>()
        {
            {PopupElements.Title, _localization.GetText("GameOver")},
            {PopupElements.Description, _localization.GetText("TutorialSumoSuccess")},
            {PopupElements.OkButtonText, _localization.GetText("Okay") }
        };

        // StopTutorial is the popup's response callback, so confirming the game-over popup leaves
        // tutorial mode and stops the game.
        var popup = MonoSingleton<PopupFactory>.Instance.Create(texts, PopupElements.Title | PopupElements.Description | PopupElements.OkButtonText, StopTutorial);
        PopupRequest.Send(PopupPriority.High, popup, _tutorialPopupLayer);
    }

    protected void CreateTutorialPopup(string title, string description, Action<PopupElements> onClick = null, int fieldY = 0)
    {
        Vector2 position = new Vector2(110,fieldY);

        Dictionary<PopupElements, string> texts = new Dictionary<PopupElements, string>()
        {
            {PopupElements.Title, _localization.GetText(title)},
            {PopupElements.Description, _localization.GetText(description)},
            {PopupElements.OkButtonText, _localization.GetText("Yes")}
        };

        _currentPopup = MonoSingleton<PopupFactory>.Instance.CreateTutorialPopup(texts, PopupElements.Title | PopupElements.Description | PopupElements.OkButtonText, onClick, position);
        PopupRequest.Send(PopupPriority.High, _currentPopup, _tutorialPopupLayer);
    }

    protected void DestroyCurrentPopup()
    {
        // A popup whose Unity object is already destroyed throws MissingReferenceException, which
        // is logged and swallowed.
        try
        {
            _currentPopup.Kill(null);
        }
        catch (MissingReferenceException)
        {
            Debug.LogError("TutorialBase.DestroyCurrentPopup: currentPopup == null, nothing to do --> return.");
        }
    }

    private void StopTutorial(PopupElements response)
    {
        MonoSingleton<BoardViewController>.Instance.Tutorial = BoardViewController.TutorialType.None;
        MonoSingleton<BoardViewController>.Instance.StopGame();
    }

    /// <summary>
    /// Um das Spiel bestätigt fortzusetzen.
    /// </summary>
    protected void NextPossiblePlayerMove(Position currentPiecePosition, Position nextPiecePosition)
    {
        // Prepares a single allowed move. The piece at currentPiecePosition is selected and its
        // possible fields are animated. All fields are then deactivated, and only
        // nextPiecePosition is activated again and highlighted.
        MonoSingleton<BoardViewController>.Instance.SetPlayerInput();
        MonoSingleton<BoardViewController>.Instance.SelectActivePiece();
        // Precondition: a piece must stand at currentPiecePosition; otherwise Find returns null
        // and accessing .Piece throws NullReferenceException.
        var currPiece = MonoSingleton<BoardViewController>.Instance.Pieces.Find(x => x.Piece.Position.Equals(currentPiecePosition)).Piece;
        MonoSingleton<BoardViewController>.Instance.Pieces.Find(x => x.Piece.Position.Equals(currentPiecePosition)).Selected = true;
        MonoSingleton<BoardViewController>.Instance.BlockPieces = true;
        MonoSingleton<BoardViewController>.Instance.DeactivateAllFields();

        MonoSingleton<BoardViewController>.Instance.AnimateAllPossibleFields(currPiece);
        
        MonoSingleton<BoardViewController>.Instance.ActivateField(currPiece, nextPiecePosition.X, nextPiecePosition.Y);
        MonoSingleton<BoardViewController>.Instance.AnimateFieldTutorialMode(nextPiecePosition.X, nextPiecePosition.Y);
    }

    public virtual void Dispose()
    {

    }
    
    /// <summary>
    /// Called at the end of Initialize, after the board is in tutorial mode.
    /// </summary>
    protected abstract void StartTutorial();
    /// <summary>
    /// Receives ActivePlayerChanged events; the bool tells whether black is now active.
    /// </summary>
    protected abstract void HandleActivePlayerChanged(bool isBlack);
}
