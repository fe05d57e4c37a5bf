/*
 * Shows a game of the KamisadoCore model on an 8x8 grid of field and piece views and turns taps
 * into moves for the active human player. Initialize or Restart subscribes to the game's
 * AnimateMove and GameOver events, builds or reuses the views, raises GameStarted and starts the
 * game. The game then hands each move to OnAnimateMove together with a callback that applies it to
 * the board, and that callback runs only after a coroutine has moved the piece views. Input is
 * gated by AllowInput, which SetPlayerInput recomputes from the active player's configured type.
 * Outside tutorials each move is saved, online games are also written to the session, and game
 * over opens a popup that restarts, stops or returns to the previous screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evolution;
using Evolution.Common;
using Evolution.UI;
using Evolution.UI.Popup;
using Foundation.Tasks;
using KamisadoCore;
using KamisadoCore.AI;
using KamisadoCore.Controller;
using KamisadoCore.Model;
using KamisadoCore.Model.Interfaces;
using KamisadoCore.Model.Moves;
using KamisadoCore.Services;
using KamisadoCore.View;
using UnityEngine;

public class BoardViewController : MonoSingleton<BoardViewController>
{
    public enum TutorialType
    {
        None,
        Tutorial,
        Sumo
    }

    /// <summary>
    /// Board coordinates run 0..7 on both axes; x goes right and y grows downward on screen before
    /// any turn, because rows are placed at BoardSize - 1 - y.
    /// </summary>
    private const int BoardSize = 8;

    /// <summary>
    /// Any value other than None suppresses the game-over popup and the saving after moves, and
    /// AnimateMove then skips SetPlayerInput and SelectActivePiece after normal and push moves;
    /// Sumo also makes SetPlayerInput test for ManualSumo instead of Normal.
    /// </summary>
    public TutorialType Tutorial { get; set; }


    public IGame Game
    {
        get;
        set;
    }

    /// <summary>
    /// Raised by Initialize and Restart once the new Game is in place, so the views of the board screen follow it.
    /// </summary>
    public event Action GameStarted;

    /// <summary>
    /// Checked by FieldSelected, OnSelectionChanged and SelectActivePiece; OnAnimateMove clears it
    /// so taps are ignored while a move animates, and SetPlayerInput sets it again.
    /// </summary>
    public bool AllowInput
    {
        get;
        set;
    }

    public GameConfig GameConfig
    {
        get;
        set;
    }

    /// <summary>
    /// Reads through Game, so it is only valid while a game is set.
    /// </summary>
    public GameState GameState => Game.GameState;

    public bool BlockPieces { get; set; }
    

    [ContextMenu("GenerateBoard")]
    public void GenerateBoardContext()
    {
        GenerateBoard();
    }

    [ContextMenu("UpdatePosition")]
    public void UpdatePosition()
    {
        // Fields are spaced FieldWidth / 2 apart, so this value is twice the drawn grid: with the
        // default 1.23 it is 9.84 and the grid spans 4.92 units.
        float boardWidth = (FieldWidth * BoardSize);

        var viewPortToWorldPoint = Camera.main.ViewportToWorldPoint(new Vector3(1f, 0.5f, 1));
        // The viewport point is the right screen edge at mid height, one unit in front of the
        // camera. Moving left by boardWidth / 2 plus Margin puts the grid's right edge Margin
        // inside that edge, and moving down by boardWidth / 4 (2.46 by default) centres the
        // 4.92-unit grid vertically, taking unit scale and no rotation.
        transform.position = new Vector3(viewPortToWorldPoint.x - (boardWidth / 2) - Margin,
            viewPortToWorldPoint.y - (boardWidth /4f), 1f);

        Bounds spriteBounds = BackgroundSprite.GetComponent<SpriteRenderer>().sprite.bounds;
        float spriteWidth = spriteBounds.size.x;
        
        // boardWidth / 4 from the board origin is the grid centre on both axes, so the background
        // sits centred under the fields. Its scale makes the sprite as wide as the grid
        // (boardWidth / 2) plus BgPaddingX times the sprite's own width, and likewise for height.
        BackgroundSprite.transform.position = new Vector3(transform.position.x + (boardWidth / 4), transform.position.y + (boardWidth / 4), 1);
        BackgroundSprite.transform.localScale = new Vector3(boardWidth / spriteWidth / 2 + BgPaddingX, boardWidth / spriteWidth / 2 + BgPaddingY);

    }

    /// <summary>
    /// Creates one field view per cell and stores it in Fields[x, y], and each field reports taps
    /// to FieldSelected. Initialize runs Clear first, so earlier field views are destroyed before
    /// new ones take their slots.
    /// </summary>
    protected void GenerateBoard()
    {
        IsActive = true;
        

        for (int x = 0; x < BoardSize; ++x)
        {
            for (int y = 0; y < BoardSize; ++y)
            {
                GameObject field_go = Instantiate(FieldPrefab);
                FieldViewController field = field_go.GetComponent<FieldViewController>();
                field.Initialise(Board.Field8X8[x, y],  new Position(x, y), FieldSelected);
                Fields[x, y] = field;
                field_go.transform.parent = transform;
                // Cell (x, y) sits x half-widths across and 7 - y half-widths up, plus a quarter
                // width, so y = 0 is the top row; with 1.23, cell (0, 7) lands at (0.3075, 0.3075)
                // and (7, 0) at (4.6125, 4.6125).
                field_go.transform.localPosition = new Vector3((x * FieldWidth / 2f) + (FieldWidth / 4),
                    ((BoardSize - 1 - y) * FieldWidth / 2f) + (FieldWidth / 4), 0);
            }
        }
        
        
        UpdatePosition();
    }

    /// <summary>
    /// Black reorders onto row 0, which is drawn at the top unless the board is turned, so the
    /// answer is simply TurnBoard.
    /// </summary>
    public bool BottomPieceBelongToBlack()
    {
        return TurnBoard;
    }

    /// <summary>
    /// Same layout as the fields, but at z = 1, so pieces and fields keep separate depths within
    /// the board.
    /// </summary>
    private Vector3 GetPieceLocalPosition(Position position)
    {
        return new Vector3((position.X * FieldWidth / 2f) + (FieldWidth / 4),
            (BoardSize - 1 - position.Y) * FieldWidth / 2f + (FieldWidth / 4), 1f);
    }

    /// <summary>
    /// Order matters: Clear disposes the previous game and removes its handlers before the new one
    /// is stored, and the turn is centred on the fields alone because pieces are only added
    /// afterwards. SetPlayerInput and SelectActivePiece run after StartGame so they see the
    /// starting player.
    /// </summary>
    public void Initialize(IGame game, GameConfig config, bool turnBoard = true)
    {
        TurnBoard = turnBoard;
        // The anchor position is later replaced by UpdatePosition inside GenerateBoard; only the
        // anchor's rotation survives, unless the board is turned.
        transform.rotation = BoardAnchor.rotation;
        transform.position = BoardAnchor.position;
        Clear();
        GameConfig = config;
        Game = game;
        

        Game.GameOver += OnGameOver;
        Game.AnimateMove += OnAnimateMove;
        GenerateBoard();
        if (TurnBoard)
        {
            // Rotation is reset first so the 180 degree turn about the grid's world centre is not
            // added on top of the anchor's rotation.
            transform.rotation = Quaternion.identity;
            transform.RotateAround(FindCenter(transform), Vector3.back, 180f);
        }
        GeneratePieces();
        if (GameStarted != null)
        {
            GameStarted();
        }
        Game.StartGame();

        
        SetPlayerInput();
        SelectActivePiece();
    }

    /// <summary>
    /// Mean world position of all children; in Initialize these are the 64 fields, which gives the
    /// grid centre.
    /// </summary>
    Vector3 FindCenter(Transform parent)
    {
        Vector3 position = new Vector3();
        for (int i = 0; i < parent.childCount; i++)
        {
            position += parent.GetChild(i).transform.position;
        }
        return position / parent.childCount;
    }

    /// <summary>
    /// Polls both sides every frame; when a side is a CleverAi whose State is MakeMove, its
    /// ChooseNormalMove is queued with UnityTask.Run. Other player types give null from the casts
    /// and are skipped.
    /// </summary>
    private void Update()
    {
        if (Game == null)
        {
            return;
        }
        var ai = Game.Black as CleverAi;
        var aiW = Game.White as CleverAi;
        if (ai != null && ai.State == AIState.MakeMove)
        {
            UnityTask.Run(() => { ai.ChooseNormalMove(); });
        }
        if (aiW != null && aiW.State == AIState.MakeMove)
        {
            UnityTask.Run(() => { aiW.ChooseNormalMove(); });
        }
    }
    

    /// <summary>
    /// Input is allowed only when the active player is configured as Normal (ManualSumo in the Sumo
    /// tutorial) and Board.BlackWon has no value, so no side has won the round yet. Example: black
    /// to move, BlackPlayer.Type Normal and no winner gives true; the same after black has won
    /// gives false.
    /// </summary>
    public void SetPlayerInput()
    {
        if (Tutorial != TutorialType.Sumo)
        {
            AllowInput = ((Game.IsBlackPlayer(Game.ActivePlayer) ?
                              (GameConfig.BlackPlayer.Type == PlayerType.Normal) :            
                              (GameConfig.WhitePlayer.Type == PlayerType.Normal))) && !Game.Board.BlackWon.HasValue;

        }
        else
        {
            AllowInput = ((Game.IsBlackPlayer(Game.ActivePlayer) ?
                              (GameConfig.BlackPlayer.Type == PlayerType.ManualSumo) :
                              (GameConfig.WhitePlayer.Type == PlayerType.ManualSumo))) && !Game.Board.BlackWon.HasValue;
        }


    }

    /// <summary>
    /// Reorders the winning side (blackWon) first, then the other side. The board move is applied only
    /// after both animations have finished.
    /// </summary>
    IEnumerator AnimateNewBoardState(bool blackWon, bool left, Action onFinished)
    {
        yield return StartCoroutine(AnimateReorder(blackWon, left));
        yield return StartCoroutine(AnimateReorder(!blackWon, left));
        onFinished();
        // The tutorial is told about the new board state through ActionData only after the board
        // move has been applied.
        if (Tutorial != TutorialType.None)
        {
            ActionData.Broadcast("TUTORIAL", this, "TutorialNewBoardState", ActionState.Stopped);
        }

    }
    /// <summary>
    /// Set from Initialize's turnBoard argument; true turns the grid 180 degrees.
    /// </summary>
    public bool TurnBoard = true;


    public void OnDisable()
    {
        // Stopping coroutines ends any running move or reorder animation, and the applyMoveOnBoard
        // or onFinished callback waiting at its end then does not run.
        StopAllCoroutines();
    }

    /// <summary>
    /// Lines up one side's pieces, one at a time, on its home row: white on row 7, black on row 0.
    /// With left, slots fill from column 0 rightwards, otherwise from column 7 leftwards. Rows are
    /// scanned from the home row outward, so pieces already nearest home are placed first. Example:
    /// white and left, the first white piece met in row 7 scanning x = 0..7 goes to (0, 7), the
    /// next to (1, 7). BoardPositions is read before the move is applied, so it holds the positions
    /// at the round's end.
    /// </summary>
    IEnumerator AnimateReorder(bool black, bool left)
    {
        if (!black && left)
        {
            int indx = 0;
            //start bottom left, visually go right
            for (int y = BoardSize - 1; y >= 0; --y)
            {
                for (int x = 0; x < BoardSize; ++x)
                {

                    // Empty cells and the other side's pieces are skipped, so indx advances only
                    // for pieces actually moved.
                    if (Game.Board.BoardPositions[x][y] == null || Game.Board.BoardPositions[x][y].BelongsToBlack)
                    {
                        continue;
                    }

                    yield return StartCoroutine(MovePiece(Game.Board.BoardPositions[x][y], new Position(indx++, BoardSize - 1), 2));
                }
            }
        }
        else if (!black && !left)
        {
            int indx = 0;
            //start bottom right, visually go left
            for (int y = BoardSize - 1; y >= 0; --y)
            {
                for (int x = BoardSize - 1; x >= 0; --x)
                {

                    if (Game.Board.BoardPositions[x][y] == null || Game.Board.BoardPositions[x][y].BelongsToBlack)
                    {
                        continue;
                    }
                    yield return StartCoroutine(MovePiece(Game.Board.BoardPositions[x][y], new Position(BoardSize - 1 - indx++, BoardSize - 1), 2));
                }
            }
        }
        else if (!left)
        {
            int indx = 0;
            //start top left, visually go right
            for (int y = 0; y < BoardSize; ++y)
            {
                for (int x = 0; x < BoardSize; ++x)
                {

                    if (Game.Board.BoardPositions[x][y] == null || !Game.Board.BoardPositions[x][y].BelongsToBlack)
                    {
                        continue;
                    }
                    yield return StartCoroutine(MovePiece(Game.Board.BoardPositions[x][y], new Position(indx++, 0), 2));
                }
            }

        }
        else
        {
            int indx = 0;
            //start top right, visually go left
            for (int y = 0; y < BoardSize; ++y)
            {
                for (int x = BoardSize - 1; x >= 0; --x)
                {

                    if (Game.Board.BoardPositions[x][y] == null || !Game.Board.BoardPositions[x][y].BelongsToBlack)
                    {
                        continue;
                    }
                    yield return StartCoroutine(MovePiece(Game.Board.BoardPositions[x][y], new Position(BoardSize - 1 - indx++, 0), 2));
                }
            }
        } 
    }

    /// <summary>
    /// Online games are saved to the current session and have its status set before a popup shows;
    /// offline games outside tutorials ask whether to play again; tutorials show nothing.
    /// </summary>
    public void OnGameOver(bool blackWon)
    {
        ILocalization localization = ServiceLocator<ServiceContainer>.Instance.GetService<ILocalization>();
        if (Game.Type == GameType.Online)
        {
            var session = ServiceLocator<ServiceContainer>.Instance.GetService<Evolution.Multiplayer.IGameSessionManager<GameStateInfo>>().GameSession;
            ServiceLocator<ServiceContainer>.Instance.GetService<Evolution.UI.ViewControllers.ICommand>("SaveGameToCurrentSessionCommand").Invoke(null);
            // CreatorWon is chosen when the signed-in user is the black player and black won, or
            // is the white player and white won; every other result is stored as JoinerWon.
            // Example: user is white and blackWon is true, so the status becomes JoinerWon.
            session.Status = (session.PayLoad.GameConfig.BlackPlayer.Id == Evolution.Webservice.WebserviceLocator.Instance.GetService<Evolution.Webservice.Interfaces.IUserAuthorization>().User.UserId && blackWon || session.PayLoad.GameConfig.WhitePlayer.Id == Evolution.Webservice.WebserviceLocator.Instance.GetService<Evolution.Webservice.Interfaces.IUserAuthorization>().User.UserId && !blackWon) ? Evolution.Webservice.Enums.SessionStatus.CreatorWon : Evolution.Webservice.Enums.SessionStatus.JoinerWon;
            // The popup is built inside the UpdateSession callback, so it appears only once the
            // session update reports back; its one button goes back a screen.
            Evolution.Webservice.WebserviceLocator.Instance.GetService<Evolution.Multiplayer.ISessionService<GameStateInfo>>().UpdateSession(ServiceLocator<ServiceContainer>.Instance.GetService<Evolution.Multiplayer.IGameSessionManager<GameStateInfo>>().GameSession, _ =>
            {
                var endResult = blackWon ? localization.GetText("Black") : localization.GetText("White");

                var popup = MonoSingleton<PopupFactory>.Instance.CreateMultiplayerPopupGameOver(new Dictionary<PopupElements, string>
                {
                    {PopupElements.Header, localization.GetText("GameOver")},
                    {PopupElements.Body, endResult + " " + localization.GetText("GameEndedDescription")},
                    {PopupElements.RightButton, localization.GetText("Continue")}
                }, PopupElements.Header | PopupElements.Body | PopupElements.RightButton, popupElements =>
                {
                    ServiceLocator<ServiceContainer>.Instance.GetService<IScreenManager>().GoBack();
                });

                PopupRequest.Send(PopupPriority.Network, popup);


            });
        }
        else if (Tutorial == TutorialType.None)
        {
            var endResult = blackWon ? localization.GetText("Black") : localization.GetText("White");

            var popup = MonoSingleton<PopupFactory>.Instance.Create(new Dictionary<PopupElements, string>
            {
                { PopupElements.Header, localization.GetText("GameOver")},
                { PopupElements.Body, endResult + " " + localization.GetText("GameRepeatDescription")},
                {PopupElements.CloseButton, localization.GetText("No")},
                {PopupElements.RightButton, localization.GetText("Yes")}

                                                             }, PopupElements.Header | PopupElements.Body | PopupElements.RightButton | PopupElements.CloseButton, OnGameOverResponseReceived);

            PopupRequest.Send(PopupPriority.Network, popup);
        }


    }



    /// <summary>
    /// Any response other than RightButton, closing included, stops the game and leaves the screen.
    /// </summary>
    void OnGameOverResponseReceived(PopupElements response)
    {
        if (response == PopupElements.RightButton)
        {
            Restart();
        }
        else
        {
            StopGame();
        }
    }

    /// <summary>
    /// Clear disposes the game before navigation, and the flags are reset so the next Initialize
    /// starts outside tutorial mode.
    /// </summary>
    public void StopGame()
    {
        Clear();
        BlockPieces = false;
        Tutorial = TutorialType.None;
        ServiceLocator<ServiceContainer>.Instance.GetService<IScreenManager>().GoBack();
        if (PopupManager.Instance != null)
        {
            PopupManager.Instance.Clear();
        }
    }

    /// <summary>
    /// Destroys every field and piece view and replaces both containers, so GenerateBoard and
    /// GeneratePieces start from empty ones.
    /// </summary>
    public void Clear()
    {
        foreach (FieldViewController field in Fields)
        {
            if (field != null)
            {
                Destroy(field.gameObject);
            }
        }

        foreach (PieceViewController piece in Pieces)
        {
            if (piece != null)
            {
                Destroy(piece.gameObject);
            }
        }

        Fields = new FieldViewController[BoardSize, BoardSize];
        Pieces = new List<PieceViewController>();
        // When Game is null, removing its handlers throws and the catch logs it; handlers are
        // removed before Dispose so the disposed game no longer reaches this view.
        try
        {
            Game.AnimateMove -= OnAnimateMove;
            Game.GameOver -= OnGameOver;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("This message is harmless: " + e);
        }
        if (Game != null)
        {
            Game.Dispose();
        }
        Game = null;
        IsActive = false;
    }
    /// <summary>
    /// A new Game is built from the old Info with a freshly created board state. The old handlers
    /// are removed and the old game disposed first, so the replaced game no longer drives this view.
    /// </summary>
    public void Restart()
    {
        IsActive = true;
        Game.AnimateMove -= OnAnimateMove;
        Game.GameOver -= OnGameOver;
        Game.Dispose();
        // Info is read from the old game and kept, so whatever else it holds carries over, while
        // its board state is replaced by a new instance from the factory.
        Game.Info.CurrentBoardState = ServiceLocator<ServiceContainer>.Instance.GetService<IBoardStateInfoFactory>().CreateInstance();
        Game = new Game(Game.Info, false);
        // Views are reused rather than rebuilt: fields only lose their highlights, and piece views
        // are rebound to the new game's pieces.
        ClearBoard();
        ResetPieces();
        Game.AnimateMove += OnAnimateMove;
        Game.GameOver += OnGameOver;
        if (GameStarted != null)
        {
            GameStarted();
        }
        Game.StartGame();
        SetPlayerInput();
        SelectActivePiece();
    }
    

    /// <summary>
    /// Rebinds each existing view to the new piece with the same side and colour, so every
    /// side-and-colour pair must match exactly one view. The second loop places every view again
    /// from its bound piece, including any view not matched above.
    /// </summary>
    void ResetPieces()
    {
        var pieces = Helpers.Flatten(Game.Board.Pieces);
        foreach (var piece in pieces)
        {
            var view = Pieces.Find(x => x.Piece.BelongsToBlack == piece.BelongsToBlack && x.Piece.Color == piece.Color);
            view.Piece = piece;
            view.transform.parent = transform;
            view.transform.localPosition = GetPieceLocalPosition(piece.Position);
        }
        foreach (var pieceView in Pieces)
        {
            pieceView.gameObject.transform.localPosition = GetPieceLocalPosition(pieceView.Piece.Position);
        }

    }

    void ClearBoard()
    {
        DeactivateAllFields();
    }

    /// <summary>
    /// Input stays off for the whole animation until AnimateMove calls SetPlayerInput.
    /// StartCoroutine returns at the coroutine's first yield, so the tutorial broadcast goes out
    /// while the move is still animating.
    /// </summary>
    protected void OnAnimateMove(IMove move, Action action)
    {
        AllowInput = false;
        StartCoroutine(AnimateMove(move, action));

        if (Tutorial != TutorialType.None)
        {
            ActionData.Broadcast("TUTORIAL", this, "TutorialMove", ActionState.PreAction, move);
        }
    }

    /// <summary>
    /// Every highlight is cleared first, and the view is found by Equals on its model piece.
    /// Duration is 2 seconds per 10 units of distance: one cell at the default width is 0.615
    /// units, so 0.123 seconds, and a seven-cell diagonal of about 6.52 units takes about 1.30
    /// seconds.
    /// </summary>
    IEnumerator MovePiece(Piece piece, Position to, float durationFactor = 1)
    {
        float maxDistance = 10.0f;
        float maxTime = 2f;



        DeactivateAllFields();

        PieceViewController pieceToMove = Pieces.Find(x => x.Piece.Equals(piece));
        pieceToMove.SetVisualSelected(true);

        Vector3 oldPos = pieceToMove.transform.localPosition;
        Vector3 newPos = GetPieceLocalPosition(to);
        float distance = Vector3.Distance(oldPos, newPos);
        float duration = (distance / maxDistance) * maxTime;
        float startTime = Time.time;

        do
        {
            // PieceMoveSpeedCurve maps elapsed fraction to travel fraction, so the curve sets the
            // easing; the loop ends once the elapsed fraction passes 1.
            pieceToMove.transform.localPosition = Vector3.Lerp(oldPos, newPos, PieceMoveSpeedCurve.Evaluate((Time.time - startTime) / duration));

            yield return null;

        } while ((Time.time - startTime) / duration <= 1f);
        // The last frame can stop short of a fraction of 1, so the piece is snapped exactly onto
        // the target.
        pieceToMove.transform.localPosition = newPos;
        pieceToMove.SetVisualSelected(false);

        yield return null;
    }

    /// <summary>
    /// applyMoveOnBoard runs only after the views have moved, so during the animation the model
    /// still holds the old positions; the push case relies on this when it reads
    /// pushedPiece.Position.
    /// </summary>
    IEnumerator AnimateMove(IMove move, Action applyMoveOnBoard)
    {
        Log("AnimateMove: " + move.Type);

        switch (move.Type)
        {
            case MoveType.NormalMove:
                {
                    DeactivateAllFields();
                    yield return null;
                    yield return StartCoroutine(MovePiece(move.Piece, move.EndPosition, 1.0f));
                    applyMoveOnBoard();
                    if (Tutorial == TutorialType.None)
                    {
                        SetPlayerInput();
                        SelectActivePiece();
                    }
                    break;
                }
            case MoveType.PushMove:
                {
                    var pushMove = move as PushMove;

                    if (pushMove == null)
                    {
                        throw new TypeLoadException("Pushmove wasnt what it seemed :(");
                    }
                    // Each pushed piece moves first, by adding the integer value of the push
                    // direction to its row, and only then does the pushing piece move into place.
                    var pushedPieces = pushMove.GetPushedPieces();
                    Log(pushedPieces.Count.ToString());

                    foreach (var pushedPiece in pushedPieces)
                    {
                        yield return StartCoroutine(MovePiece(pushedPiece, new Position(pushedPiece.Position.X,
                            pushedPiece.Position.Y + (int)pushMove.Direction)));
                    }
                    yield return StartCoroutine(MovePiece(move.Piece, move.EndPosition, 1.0f));
                    applyMoveOnBoard();
                    if (Tutorial == TutorialType.None)
                    {
                        SetPlayerInput();
                        SelectActivePiece();
                    }
                    break;
                }
            // Sumo pushes are applied at once, with no animation.
            case MoveType.SumoPush:
                applyMoveOnBoard();
                break;
            case MoveType.ReorderMove:
                {
                    // A reorder needs a round winner, since it decides which side lines up first;
                    // without one the board move is not applied at all.
                    if (move.State.BlackWon == null)
                    {
                        LogError("Trying to perform a reorder move while no player has won the round! Aborting...");
                    }
                    else
                    {
                        yield return StartCoroutine(AnimateNewBoardState(move.State.BlackWon.Value, ((ReorderMove)move).Left, applyMoveOnBoard));
                        Debug.Log("Aplpied ReorderMove: setting Playerinput");
                        // After a reorder only input is restored; the active piece is not selected
                        // here.
                        SetPlayerInput();
                    }
                    break;
                }
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Outside tutorials the game is saved after every move that does not end it, and the save
        // is deleted once the game is over.
        if (Tutorial == TutorialType.None)
        {

            if (Game.GameState != GameState.Over)
            {
                new SaveGameCommand().Invoke(Game.Id);
                // Once the online opponent is to move, the state goes to the session and the server.
                if (Game.Type == GameType.Online && !Game.Board.BlackWon.HasValue && (Game.IsBlackPlayer(Game.ActivePlayer) ? GameConfig.BlackPlayer : GameConfig.WhitePlayer).Type == PlayerType.OnlineOpponent)
                {
                    ServiceLocator<ServiceContainer>.Instance.GetService<Evolution.UI.ViewControllers.ICommand>("SaveGameToCurrentSessionCommand").Invoke(null);
                    Evolution.Webservice.WebserviceLocator.Instance.GetService<Evolution.Multiplayer.ISessionService<GameStateInfo>>().UpdateSession(ServiceLocator<ServiceContainer>.Instance.GetService<Evolution.Multiplayer.IGameSessionManager<GameStateInfo>>().GameSession, null);
                }
            }
            else
            {
                new DeleteSaveGameCommand().Invoke(Game.Id);
            }
        }
    }

    private void LogError(string message)
    {
    }

    private void Log(string s)
    {

    }

    /// <summary>
    /// When input is on and the board names a piece to move, its view is highlighted and
    /// OnSelectionChanged shows its moves, which can also play a single trivial move automatically.
    /// </summary>
    public void SelectActivePiece()
    {
        if (AllowInput && Game.Board != null && Game.Board.PieceToMove != null)
        {
            PieceViewController pv = Pieces.Find(x => x.Piece.Position.Equals(Game.Board.PieceToMove.Position));
            pv.SetVisualSelected(true);
            OnSelectionChanged(Game.Board.PieceToMove, true);
        }
    }


    /// <summary>
    /// One view per model piece, each given OnSelectionChanged as its selection callback.
    /// </summary>
    protected void GeneratePieces()
    {
        var pieces = Helpers.Flatten(Game.Board.Pieces);
        foreach (var piece in pieces)
        {
            GameObject go = Instantiate(PiecePrefab);
            var pv = go.GetComponent<PieceViewController>();
            pv.Initialise(piece, OnSelectionChanged, this);
            Pieces.Add(pv);
            go.transform.parent = transform;
            go.transform.localPosition = GetPieceLocalPosition(piece.Position);
        }
    }

    /// <summary>
    /// A tap becomes the selected piece's move that ends on the tapped field; only an active player
    /// of type Player is handed a move, and First throws when no move of that piece ends there.
    /// </summary>
    private void FieldSelected(Position position)
    {
        Log("BoardViewController:FieldSelected" + AllowInput);
        if (!AllowInput)
        {
            return;
        }
        var player = Game.ActivePlayer as Player;
        if (player != null)
        {
            var chosenMove = _selectedPiece.GetPossibleMoves(Game.Board, false).First(x => x.EndPosition == position);
            // The move is stamped with the current board before it is handed to the player.
            chosenMove.State = Game.Board;
            player.ChoseMove(chosenMove);

        }
    }

    /// <summary>
    /// Selecting records the piece for FieldSelected and highlights its targets. When the piece has
    /// exactly one possible move and it is trivial, the active human player is given that move
    /// straight away.
    /// </summary>
    private void OnSelectionChanged(Piece piece, bool selected)
    {
        if (!AllowInput || piece == null)
        {
            return;
        }
        if (selected)
        {
            DeactivateAllFields();
            _selectedPiece = piece;
            if (piece.GetPossibleMoves(Game.Board, false).Count == 1)
            {
                if (piece.GetPossibleMoves(Game.Board, false)[0].IsTrivial)
                {
                    var player = Game.ActivePlayer as Player;
                    if (player != null)
                    {
                        Move chosenMove = new Move(Game.Board, _selectedPiece, piece.GetPossibleMoves(Game.Board, false)[0].EndPosition);
                        player.ChoseMove(chosenMove);
                    }
                }
            }
            // Target fields are still activated after an automatic choice.
            ActivatePossibleFields(piece);
        }
        else
        {
            DeactivateAllFields();
        }
    }

    /// <summary>
    /// x and y index Fields directly, so they must lie in 0..7; a null piece leaves the field
    /// unchanged.
    /// </summary>
    public void ActivateField(Piece piece, int x, int y)
    {
        if (piece == null)
        {
            return;
        }
        Fields[x, y].Active = true;
        Log("Field active: [" + x + ", " + y + "]");
    }

    /// <summary>
    /// Normal moves light the target field; push moves instead mark the piece view standing on the
    /// target, handing it that field's _fieldSelected callback. Sumo and reorder moves get no
    /// highlight.
    /// </summary>
    private void ActivatePossibleFields(Piece piece)
    {
        if (piece == null)
        {
            return;
        }
        foreach (var possibleMove in piece.GetPossibleMoves(Game.Board, false))
        {
            FieldViewController fieldToActivate = Fields[possibleMove.EndPosition.X, possibleMove.EndPosition.Y];
            switch (possibleMove.Type)
            {
                case MoveType.NormalMove:
                    fieldToActivate.Active = true;
                    break;
                case MoveType.PushMove:
                    Debug.Log("Found Possible Push Move!");
                    PieceViewController to = Pieces.Find(x => x.Piece.Position.Equals(possibleMove.EndPosition));
                    to.CanBeTargetedByPush(fieldToActivate._fieldSelected);
                    break;
                case MoveType.SumoPush:
                    break;
                case MoveType.ReorderMove:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
    /// <summary>
    /// Unlike ActivatePossibleFields this treats every move type alike: each target field is
    /// animated, and any piece view on it also gets the field's callback.
    /// </summary>
    public void AnimateAllPossibleFields(Piece piece)
    {
        if (piece == null)
        {
            return;
        }
        foreach (var possibleMove in piece.GetPossibleMoves(Game.Board, false))
        {
            FieldViewController fieldToActivate = Fields[possibleMove.EndPosition.X, possibleMove.EndPosition.Y];
            fieldToActivate.AnimateField = true;
            PieceViewController to = Pieces.Find(x => x.Piece.Position.Equals(possibleMove.EndPosition));
            if (to != null)
            {
                to.CanBeTargetedByPush(fieldToActivate._fieldSelected);
            }
        }
    }

    /// <summary>
    /// The normal field animation is turned off before the tutorial one is switched on.
    /// </summary>
    public void AnimateFieldTutorialMode(int x, int y)
    {
        FieldViewController field = Fields[x, y];
        field.AnimateField = false;
        field.AnimateFieldTutorialMode = true;
    }

    /// <summary>
    /// Expects every slot of Fields to hold a view, as after GenerateBoard; right after Clear the
    /// slots are null. Each piece's push highlight is reset as well.
    /// </summary>
    public void DeactivateAllFields()
    {
        foreach (var field in Fields)
        {
            field.Active = false;
            field.AnimateFieldTutorialMode = false;
            foreach (var piece in Pieces)
            {
                piece.ResetPushMoveHighlight();
            }
        }
    }

    public AnimationCurve PieceMoveSpeedCurve;
    public Transform BoardAnchor;
    public SpriteRenderer BackgroundSprite;
    public GameObject FieldPrefab;
    /// <summary>
    /// Indexed [x, y] in board coordinates, matching Board.Field8X8 and move end positions.
    /// </summary>
    public FieldViewController[,] Fields = new FieldViewController[BoardSize, BoardSize];
    /// <summary>
    /// Set by OnSelectionChanged and read by FieldSelected to find the move for a tapped field.
    /// </summary>
    private Piece _selectedPiece;
    /// <summary>
    /// Set true by GenerateBoard and Restart, false by Clear.
    /// </summary>
    public bool IsActive;
    public float Margin;
    /// <summary>
    /// Full field size in world units; cells are placed half of it apart, so the default step is
    /// 0.615.
    /// </summary>
    public float FieldWidth = 1.23f;
    public float AnimationSpeed = 1.0f;
    public GameObject PiecePrefab;
    public float BgPaddingX = 0.01f;
    public float BgPaddingY = 0.01f;
    public List<PieceViewController> Pieces = new List<PieceViewController>();

    /// <summary>
    /// True when the squared distance is under 0.0001, that is when the points are less than 0.01
    /// units apart.
    /// </summary>
    public bool V3Equal(Vector3 a, Vector3 b)
    {
        return Vector3.SqrMagnitude(a - b) < 0.0001;
    }
}
