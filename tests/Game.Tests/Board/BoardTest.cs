/*
 * Builds the board scene and gives the board tests the player's actions and the checks on what the
 * board shows. StartBoard must run first, and it sets Board. Tests then reach a game through
 * OpenOfflineSetUp or Resume, and act with Click and Move. They read the result through PieceAt,
 * Selected, Lit, ViewsMatchBoard and EffectsPlayed.
 */
using System;
using System.IO;
using System.Linq;
using Evolution;
using Evolution.UI.ViewControllers;
using Game.Tests.UI;
using KamisadoCore;
using KamisadoCore.Model;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Tests.Board
{
    /// <summary>
    /// The started game (GameTest) plus the board part of the scene: the board object with its field and piece
    /// prefabs, sound and colour libraries, event system, the tutorial canvas with its popup layer and arrow, and the
    /// offline set-up and in-game screens (BoardBuilder with two PlayerConfigViewControllers; the in-game buttons, white's
    /// points and player views and the game-over sound listener).
    /// </summary>
    public abstract class BoardTest : GameTest
    {
        /// <summary>
        /// Set by StartBoard; tests that use it before StartBoard get null.
        /// </summary>
        protected BoardViewController Board;

        /// <summary>
        /// The core game the board view runs; after the game is stopped Board.Game is null, so this
        /// is null too.
        /// </summary>
        protected KamisadoCore.View.IGame Game { get { return Board.Game; } }

        protected void StartBoard()
        {
            StartGame();
            // One SoundInfo is made for each SoundType value, with a clip named after the type, so
            // each sound type has an entry.
            SceneObject<SoundLibrary>(s => s.Sounds = Enum.GetValues(typeof(SoundType)).Cast<SoundType>()
                .Select(t => new SoundInfo { Type = t, Clip = new AudioClip { name = t.ToString() } }).ToList());
            // Likewise one ColorInfo is made for each colour value, with a blank sprite named
            // after the colour.
            SceneObject<ColorLib>(c => c.Colors = Enum.GetValues(typeof(KamisadoCore.Model.Color)).Cast<KamisadoCore.Model.Color>()
                .Select(color => new ColorInfo { Color = color, Sprite = Sprite(color.ToString()) }).ToList());
            SceneObject<EventSystem>();
            new GameObject("Canvas").AddComponent<Canvas>();
            // The tutorial canvas is given a 1080 by 1920 size, and its popup layer is tagged and
            // parented under it.
            var tutorialCanvas = new GameObject("TutorialCanvas").AddComponent<Canvas>();
            ((RectTransform) tutorialCanvas.transform).sizeDelta = new Vector2(1080, 1920);
            var layer = new GameObject("TutorialPopupLayer") { tag = "TutorialPopupLayer" };
            layer.transform.SetParent(tutorialCanvas.transform, false);
            // Arrows are made from the Arrow asset under the popup layer.
            SceneObject<ArrowManager>(a =>
            {
                a.ArrowPrefab = Asset<RectTransform>("Arrow");
                a.Parent = layer;
            });

            // Field prefab: a sprite asset with a FieldViewController, whose colour-blind icon is
            // a child renderer.
            var field = Asset<SpriteRenderer>("Field");
            field.AddComponent<FieldViewController>().ColorBlindIconRenderer = Child<SpriteRenderer>(field);
            // Piece prefab: its renderer and animator are added here, and the animator carries the
            // Selected flag that Selected reads. The upgrade and colour-blind icons are child
            // renderers, and each side gets its own sprite set.
            var piece = Asset<PieceViewController>("Piece");
            var pieceView = piece.GetComponent<PieceViewController>();
            pieceView.PieceRenderer = piece.AddComponent<SpriteRenderer>();
            pieceView.PieceAnimator = piece.AddComponent<Animator>();
            pieceView.UpgradeRenderer = Child<SpriteRenderer>(piece);
            pieceView.ColorBlindIconRederer = Child<SpriteRenderer>(piece);
            pieceView.WhiteSprites = Sprites("White");
            pieceView.BlackSprites = Sprites("Black");
            var background = new GameObject("Background").AddComponent<SpriteRenderer>();
            // The board background is 512 pixels wide; the other sprites use the default size of
            // 64.
            background.sprite = Sprite("Board", 512);
            Board = SceneObject<BoardViewController>(b =>
            {
                b.tag = "GameController";
                b.FieldPrefab = field;
                b.PiecePrefab = piece;
                b.BoardAnchor = new GameObject("BoardAnchor").transform;
                b.BackgroundSprite = background;
                // EaseInOut from (0,0) to (1,1) sets how pieces speed up and slow down along a
                // move.
                b.PieceMoveSpeedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            });

            // The set-up screen: a BoardBuilder with the Black and White config views as children,
            // registered as the StartOfflineGame screen's prefab.
            var offline = Prefab<CanvasGroup>("StartOfflineGameView");
            var builder = offline.AddComponent<BoardBuilder>();
            builder.BlackConfig = new GameObject("Black").AddComponent<PlayerConfigViewController>();
            builder.BlackConfig.transform.SetParent(offline.transform, false);
            builder.WhiteConfig = new GameObject("White").AddComponent<PlayerConfigViewController>();
            builder.WhiteConfig.transform.SetParent(offline.transform, false);
            AddScreen(UIScreen.StartOfflineGame).prefab = offline;

            // The in-game screen holds stop, restart, the game-over sound listener with its win
            // and lose sounds, points and the player view.
            var inGame = Prefab<CanvasGroup>("InGameView");
            inGame.AddComponent<StopGameCommand>();
            inGame.AddComponent<RestartGameBehaviour>();
            var sound = inGame.AddComponent<PlayGameOverSoundListener>();
            sound.PlaySoundWin = Sound(inGame, SoundType.Woncue);
            sound.PlaySoundLost = Sound(inGame, SoundType.Lostcue);
            inGame.AddComponent<PointsViewController>();
            inGame.AddComponent<PlayerViewController>().PlayerName = inGame.AddComponent<Text>();
            AddScreen(UIScreen.InGame).prefab = inGame;
            // One frame runs, so the scene's new components start before a test acts.
            EngineHost.RunFrame();
        }

        /// <summary>The main menu's Resume button without a save opens the set-up screen.</summary>
        protected BoardBuilder OpenOfflineSetUp()
        {
            SceneObject<CommandInvoker>(c => c.Command = Commands.ResumeGameCommand).InvokeCommand();
            Changed(UIScreen.StartOfflineGame, UIScreen.MainMenu);
            // The builder in the scene belongs to the opened set-up screen.
            return UnityEngine.Object.FindObjectOfType<BoardBuilder>();
        }

        /// <summary>A stored game (as SaveGameCommand writes it) resumed with the main menu's Resume button.</summary>
        protected void Resume(PlayerType black, PlayerType white, int maxScore, Piece forced, params Piece[] pieces)
        {
            // The forced piece is appended to the piece list, so callers pass it only once, as
            // forced. The save has id 1, the Running state and the given player types and match
            // score.
            Service<ISaveGameService>().Savegame(new GameStateInfo(1)
            {
                CurrentBoardState = new BoardStateInfo { PieceToMove = forced, Pieces = pieces.Concat(new[] { forced }).ToArray() },
                GameConfig = new GameConfig { BlackPlayer = new PlayerInfo { Type = black }, WhitePlayer = new PlayerInfo { Type = white }, MaxScore = maxScore },
                State = GameState.Running
            });
            SceneObject<CommandInvoker>(c => c.Command = Commands.ResumeGameCommand).InvokeCommand();
            Changed(UIScreen.InGame, UIScreen.MainMenu);
        }

        /// <summary>
        /// B makes a black piece and W a white one; sumoness defaults to 0, a plain tower.
        /// </summary>
        protected static Piece B(int x, int y, KamisadoCore.Model.Color color, int sumoness = 0)
        {
            return new Piece(true, new Position(x, y), color, sumoness);
        }

        protected static Piece W(int x, int y, KamisadoCore.Model.Color color, int sumoness = 0)
        {
            return new Piece(false, new Position(x, y), color, sumoness);
        }

        protected PieceViewController PieceAt(int x, int y)
        {
            // Single throws when no piece view, or more than one, stands at (x, y), so a wrong
            // coordinate fails the test at once.
            return Board.Pieces.Single(p => p.Piece.Position.X == x && p.Piece.Position.Y == y);
        }

        /// <summary>
        /// A tap: as Unity's input module does on the press, the selection is dropped unless the target is the selected
        /// object; then the target's click handlers run.
        /// </summary>
        protected static void Click(Component target)
        {
            // A target without an ISelectHandler also drops the selection, even when it is the
            // selected object.
            if (EventSystem.current.currentSelectedGameObject != target.gameObject || target.GetComponent<ISelectHandler>() == null)
                EventSystem.current.SetSelectedGameObject(null);
            foreach (var handler in target.GetComponents<IPointerClickHandler>())
                handler.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        /// <summary>The player clicks the piece (unless it is forced) and the field; the frames run until the animated move is applied.</summary>
        protected void Move(int x, int y, int toX, int toY)
        {
            // The core piece is taken before the move, so its position can be polled while the
            // views animate.
            var piece = Game.Board.BoardPositions[x][y];
            // A forced piece is already selected, so only the field is clicked. For example, after
            // white's (5,7) to (5,2), black's (7,0) is forced, and Move(7, 0, 7, 4) clicks only
            // field (7,4).
            if (Game.Board.PieceToMove == null) Click(PieceAt(x, y));
            Click(Board.Fields[toX, toY]);
            RunUntil(() => piece.Position.X == toX && piece.Position.Y == toY);
        }

        /// <summary>The effects the audio service plays while the action runs (it logs each one).</summary>
        protected static string[] EffectsPlayed(Action action)
        {
            // Console.Out is swapped for a StringWriter and restored in finally, even if the
            // action throws.
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { action(); }
            finally { Console.SetOut(console); }
            // The prefix "Playing Effect:" has 15 characters, so Substring(15) plus Trim turns
            // "Playing Effect: Woncue" into "Woncue"; Trim also drops a trailing carriage return.
            return log.ToString().Split('\n').Where(l => l.StartsWith("Playing Effect:")).Select(l => l.Substring(15).Trim()).ToArray();
        }

        protected static bool Selected(PieceViewController piece)
        {
            return piece.PieceAnimator.GetBool("Selected");
        }

        protected bool Lit(int x, int y)
        {
            // A field counts as lit only when it is Active and its animator shows it. With preview
            // off a field is Active but its animator flag is false.
            return Board.Fields[x, y].Active && Board.Fields[x, y].Animator.GetBool("Active");
        }

        /// <summary>True when every piece view stands where its piece is on the board.</summary>
        protected bool ViewsMatchBoard()
        {
            // The view count must equal the pieces of both sides together. Each view must lie
            // within 0.01 of its field in x and y; z is not compared.
            return Board.Pieces.Count == Game.Board.Pieces.Sum(side => side.Length) && Board.Pieces.All(p =>
            {
                var d = p.transform.localPosition - Board.Fields[p.Piece.Position.X, p.Piece.Position.Y].transform.localPosition;
                return Mathf.Abs(d.x) < 0.01f && Mathf.Abs(d.y) < 0.01f;
            });
        }

        /// <summary>
        /// A child UiPlaySound for the given sound type, with a Custom start trigger.
        /// </summary>
        private static UiPlaySound Sound(GameObject parent, SoundType type)
        {
            var child = new GameObject(type.ToString());
            child.transform.SetParent(parent.transform, false);
            var sound = child.AddComponent<UiPlaySound>();
            sound.Sound = type;
            sound.StartTrigger = TriggerSoundOn.Custom;
            return sound;
        }

        private static Sprite Sprite(string name, int size = 64)
        {
            // A blank square texture of the given size, with the pivot at its centre.
            var sprite = UnityEngine.Sprite.Create(new Texture2D(size, size), new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        private static PieceViewController.PieceSpriteCollection Sprites(string side)
        {
            // Five sprites per side, each named after the side plus its suffix, such as
            // "WhiteSumo".
            return new PieceViewController.PieceSpriteCollection
            {
                PieceSprite = Sprite(side), SumoSprite = Sprite(side + "Sumo"), DSumoSprite = Sprite(side + "DSumo"),
                TSumoSprite = Sprite(side + "TSumo"), QSumoSprite = Sprite(side + "QSumo")
            };
        }
    }
}
