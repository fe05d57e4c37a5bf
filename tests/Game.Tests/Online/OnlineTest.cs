/*
 * Base for multi-player UI tests: each joined player owns a full client scene, a copy of the
 * service locator contents and a data folder. Use swaps that per-player state into the
 * process-wide locators, singletons, event system and persistent data path. Every test step
 * therefore has to come after a Use call for the player it acts as. The helpers drive the client
 * the way a user would: pressing command buttons, refreshing session lists, opening sessions,
 * clicking board moves. They then run frames until the server's answer has arrived. ServerGame
 * reads the server's game records under the store lock for comparison with what the client shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Evolution;
using Evolution.Chat;
using Evolution.Common;
using Evolution.Multiplayer;
using Evolution.UI;
using Evolution.UI.Popup;
using Evolution.UI.ViewControllers;
using Evolution.UI.ViewControllers.Friends;
using Evolution.Webservice;
using Evolution.Webservice.Enums;
using Evolution.Webservice.Interfaces;
using Game.Tests.UI;
using KamisadoCore.Model;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Online
{
    /// <summary>
    /// Two players on one game server stand-in, each with the services Preloader registers, a scene of their own
    /// (popup layer, screens, board, Multiplayer screen) and their own data folder. The locators, MonoSingletons,
    /// the event system and PlayerPrefs are process-wide, so Use(player) puts that player's set in place before
    /// the test drives them.
    /// </summary>
    public abstract class OnlineTest : GameTest
    {
        /// <summary>
        /// Per-player state. Container and Web hold this player's copy of the two locator
        /// dictionaries while another player is active.
        /// </summary>
        protected class Player
        {
            public string Name;
            public int Id;
            public GameObject Root;
            public string DataPath;
            public EventSystem Events;
            public KamisadoSessionListFeeder Lists;
            public readonly Dictionary<string, object> Container = new Dictionary<string, object>();
            public readonly Dictionary<string, object> Web = new Dictionary<string, object>();
        }

        /// <summary>
        /// Players in join order. _current is the one whose state is live in the process-wide
        /// locators.
        /// </summary>
        private readonly List<Player> _players = new List<Player>();
        private Player _current;
        private readonly GameObject _sessionButton, _fieldPrefab, _piecePrefab, _liveMatchPrefab;
        protected readonly GameObject MessagePrefab, FriendPrefab;

        /// <summary>
        /// Builds the shared prefabs once per test. Each prefab gets the child objects and
        /// components its view controller reads, because there are no scene assets to supply them.
        /// </summary>
        protected OnlineTest()
        {
            _sessionButton = Asset<KamisadoSessionListButton>("SessionButton");
            _fieldPrefab = Asset<FieldViewController>("Field");
            _fieldPrefab.AddComponent<SpriteRenderer>();
            _fieldPrefab.GetComponent<FieldViewController>().ColorBlindIconRenderer = Child<SpriteRenderer>(_fieldPrefab);
            _piecePrefab = Asset<PieceViewController>("Piece");
            var piece = _piecePrefab.GetComponent<PieceViewController>();
            piece.PieceAnimator = _piecePrefab.AddComponent<Animator>();
            piece.PieceRenderer = _piecePrefab.AddComponent<SpriteRenderer>();
            piece.UpgradeRenderer = Child<SpriteRenderer>(_piecePrefab);
            piece.ColorBlindIconRederer = Child<SpriteRenderer>(_piecePrefab);
            _liveMatchPrefab = Prefab<LiveMatchPoup>("FindLiveMatch");
            var live = _liveMatchPrefab.AddComponent<CreateLiveMatchViewController>();
            live.ButtonLabel = _liveMatchPrefab.AddComponent<Text>();
            live.ActivityIndicator = _liveMatchPrefab.AddComponent<ActivityIndicatorViewController>();
            live.ActivityIndicator.Image = _liveMatchPrefab.transform;
            MessagePrefab = Asset<MessageViewController>("Message");
            var message = MessagePrefab.GetComponent<MessageViewController>();
            message.MessageBackground = MessagePrefab.AddComponent<Image>();
            message.Text = Child<Text>(MessagePrefab);
            message.User = Child<Text>(MessagePrefab);
            message.Time = Child<Text>(MessagePrefab);
            message.SenderIndicator = Child<Image>(MessagePrefab);
            message.Empty = Child<RectTransform>(MessagePrefab).gameObject;
            FriendPrefab = Asset<FriendListButtonController>("Friend");
            var friend = FriendPrefab.GetComponent<FriendListButtonController>();
            friend.NameLabel = FriendPrefab.AddComponent<Text>();
            friend.AddButtonGameObject = Child<RectTransform>(FriendPrefab).gameObject;
            friend.RemoveButtonGameObject = Child<RectTransform>(FriendPrefab).gameObject;
        }

        protected static IGameSessionManager<GameStateInfo> Sessions { get { return Service<IGameSessionManager<GameStateInfo>>(); } }
        protected static BoardViewController Board { get { return BoardViewController.Instance; } }

        /// <summary>A player's device: the scene with their Preloader started, logged in, on the Multiplayer screen with its lists synchronized.</summary>
        protected Player Join(string name)
        {
            var user = AddUser(name, name + "@example.com", "secret");
            // Each player's data folder sits under the test's own data path, named after the
            // player.
            var p = new Player { Name = name, Id = user.Id, Root = new GameObject(name), DataPath = Path.Combine(DataPath, name) };
            Directory.CreateDirectory(p.DataPath);
            // The root stays inactive while its children are added. Their startup is held back
            // until SetActive at the end of the setup, after every reference is wired and Use has
            // installed this player's locators.
            p.Root.SetActive(false);
            var preloader = Child<Preloader>(p.Root);
            preloader.WebserviceUrl = Server.Url;
            preloader.SplashScreenViewTime = 0f;
            var factory = Child<PopupFactory>(p.Root);
            // The same modular popup prefab serves both as the general popup and as the
            // multiplayer game-over popup.
            factory.prefab = factory.MultiplayerPopupGameOver = Prefab<ModularPopup>("ModularPopup");
            factory.FindLiveMatchPrefab = _liveMatchPrefab;
            factory.LoadingPopupPrefab = LoadingPopupPrefab();
            p.Events = Child<EventSystem>(p.Root);
            // One container per screen the flow passes through, each with a prefab named after its
            // screen.
            foreach (var screen in new[] { UIScreen.SplashScreen, UIScreen.MainMenu, UIScreen.Multiplayer, UIScreen.InGame })
            {
                var container = Child<UIScreenContainer>(p.Root);
                container.screen = screen;
                container.prefab = Prefab<CanvasGroup>(screen + "View");
            }
            var board = Child<BoardViewController>(p.Root);
            board.FieldPrefab = _fieldPrefab;
            board.PiecePrefab = _piecePrefab;
            board.BoardAnchor = board.transform;
            board.BackgroundSprite = Child<SpriteRenderer>(p.Root);
            board.BackgroundSprite.sprite = Sprite.Create(new Texture2D(512, 512), new Rect(0, 0, 512, 512), Vector2.zero);
            board.PieceMoveSpeedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            // A tiny field width keeps board layout cheap. The value has no bearing on move logic.
            board.FieldWidth = 0.01f;
            Child<ColorLib>(p.Root).Colors = new List<ColorInfo>();
            // Only the push sound is registered.
            Child<SoundLibrary>(p.Root).Sounds = new List<SoundInfo> { new SoundInfo { Type = SoundType.Push, Clip = new AudioClip { name = "Push" } } };

            _players.Add(p);
            Use(p);
            p.Root.SetActive(true);
            // Runs until the splash screen has given way to the main menu, so Preloader has
            // finished before logging in.
            RunUntil(() => Screens.Current.Value == UIScreen.MainMenu);
            Assert.Equal(LoginResponse.Success, LogIn(p.Name + "@example.com", "secret"));
            Screens.ChangeScreen(UIScreen.Multiplayer);

            // The session popup manager, the finished-session listener and the list feeder are
            // added only after login on the Multiplayer screen. The test then waits until any
            // popup from the first list sync has closed.
            Child<SessionPopupManager>(p.Root);
            Child<FinishedSessionsListener>(p.Root);
            p.Lists = Child<KamisadoSessionListFeeder>(p.Root, l =>
            {
                l.RunningSessions = Child<RectTransform>(p.Root).transform;
                l.WaitingForAgreement = Child<RectTransform>(p.Root).transform;
                l.FinishedSessions = Child<RectTransform>(p.Root).transform;
                l.SessionButtonPrefab = _sessionButton;
                l.RefreshDrag = Child<UIRefreshDrag>(p.Root, d =>
                {
                    d.Center = Child<RectTransform>(p.Root);
                    d.scrollRect = Child<ScrollRect>(p.Root);
                    d.onThresholdExceeded = new UnityEngine.Events.UnityEvent();
                });
            });
            RunUntilAnswered(() => CurrentPopup == null);
            Assert.Empty(EngineHost.Exceptions);
            return p;
        }

        /// <summary>Runs until no web request is queued or open.</summary>
        protected static void Settle()
        {
            // Every connection has to report neither an open connection nor a pending request.
            RunUntilAnswered(() => Connections.All(c => c.openConnections == 0 && c.PendingRequestCount == 0));
        }

        /// <summary>The friend list screen (PlayVersusFriendViewController) of a player.</summary>
        protected PlayVersusFriendViewController FriendList(Player player)
        {
            // Each call adds a new controller under the player's root with its own input,
            // indicator and list.
            return Child<PlayVersusFriendViewController>(player.Root, c =>
            {
                c.Input = Input("");
                c.ActivityIndicator = Indicator(player.Root);
                c.FriendElementPrefab = FriendPrefab;
                c.ListTransform = Child<RectTransform>(player.Root);
            });
        }

        /// <summary>An activity indicator spawner as the search screens have.</summary>
        protected static InstantiatePrefab Indicator(GameObject parent)
        {
            var indicator = Child<InstantiatePrefab>(parent);
            indicator.Prefab = Prefab<ActivityIndicatorViewController>("Indicator");
            indicator.Prefab.GetComponent<ActivityIndicatorViewController>().Image = indicator.Prefab.transform;
            return indicator;
        }

        /// <summary>Puts the player's services, scene singletons, event system and PlayerPrefs in place.</summary>
        protected void Use(Player p)
        {
            // Saving before replacing keeps whatever the active player registered while it was
            // live. On the first call nothing is saved, because there is no current player yet.
            Swap(Services(ServiceContainer.Instance), _current == null ? null : _current.Container, p.Container);
            Swap(Services(WebserviceLocator.Instance), _current == null ? null : _current.Web, p.Web);
            // Every player's scene is visited, with set true only for the player being activated.
            foreach (var player in _players)
                Singletons(player.Root, player == p);
            EventSystem.current = p.Events;
            // The persistent data path is redirected through this variable to the player's own
            // folder.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", p.DataPath);
            _current = p;
        }

        private static Dictionary<string, object> Services<T>(ServiceLocator<T> locator) where T : ServiceLocator<T>, new()
        {
            // Reads the locator's private _services dictionary by reflection, so the swap works on
            // the live instance.
            return (Dictionary<string, object>) typeof(ServiceLocator<T>).GetField("_services", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(locator);
        }

        /// <summary>
        /// Copies the live entries into keep, replacing its old contents, then replaces the live
        /// entries with those of use. When keep is null, live is simply overwritten.
        /// </summary>
        private static void Swap(Dictionary<string, object> live, Dictionary<string, object> keep, Dictionary<string, object> use)
        {
            if (keep != null)
            {
                keep.Clear();
                foreach (var entry in live) keep[entry.Key] = entry.Value;
            }
            live.Clear();
            foreach (var entry in use) live[entry.Key] = entry.Value;
        }

        /// <summary>
        /// For each MonoBehaviour under root, including inactive ones, the base types are walked.
        /// Any base that is a closed MonoSingleton&lt;&gt; has its static _instance set to the
        /// component, or to null when set is false.
        /// </summary>
        private static void Singletons(GameObject root, bool set)
        {
            foreach (var component in root.GetComponentsInChildren<MonoBehaviour>(true))
                for (var type = component.GetType().BaseType; type != null; type = type.BaseType)
                    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(MonoSingleton<>))
                        type.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, set ? component : null);
        }

        /// <summary>Presses a button whose CommandInvoker runs the registered command.</summary>
        protected void Press(Commands command)
        {
            // Adds a new CommandInvoker under the current player's root on every call, then
            // invokes it.
            Child<CommandInvoker>(_current.Root, c => c.Command = command).InvokeCommand();
        }

        /// <summary>Refreshes the session list as the UpdateSessions button does and runs until the sync has ended.</summary>
        protected void Refresh()
        {
            var done = false;
            Action<Dictionary<int, GameSession<GameStateInfo>>> refreshed = _ => done = true;
            // The handler is removed after the sync, so later refreshes cannot set a stale flag.
            Sessions.SessionsRefreshed += refreshed;
            Press(Commands.UpdateSessions);
            RunUntilAnswered(() => done);
            Sessions.SessionsRefreshed -= refreshed;
            // Two more frames run after the event before the caller reads the lists.
            EngineHost.RunFrames(2);
        }

        /// <summary>The challenger challenges the opponent (as from the friend list), the opponent accepts; returns the session id.</summary>
        protected int Running(Player challenger, Player opponent)
        {
            Use(challenger);
            // Uses the same registered command as the friend list, looked up by name.
            Service<ICommand>("ChallengeUserCommand").Invoke(opponent.Id);
            RunUntilAnswered(() => Sessions.GameSessions.Values.Any(s => s.MyOpponentId == opponent.Id && !s.IsOver));
            // Last is taken because the cache may also hold earlier sessions against the same
            // opponent.
            var id = Sessions.GameSessions.Values.Last(s => s.MyOpponentId == opponent.Id).Id;
            Use(opponent);
            Refresh();
            // OkOk accepts the challenge popup raised by the opponent's refresh.
            Popup.OnOk();
            // The opponent waiting means the challenger moves first.
            RunUntilAnswered(() => Sessions.GetGameSession(id).Status == SessionStatus.WaitingForOpponentsTurn);
            return id;
        }

        protected List<KamisadoSessionListButton> Buttons(Transform list)
        {
            return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).GetComponent<KamisadoSessionListButton>()).ToList();
        }

        protected GameServer.GameRecord ServerGame(int id)
        {
            // The store is shared with the server's request handling, so reads take its lock.
            lock (Server.Store)
                return Server.Store.Games.First(g => g.Id == id);
        }

        /// <summary>Clicks the session's button in the running list and runs until its board is on the InGame screen.</summary>
        protected void Open(Player p, int sessionId)
        {
            Buttons(p.Lists.RunningSessions).First(b => b.Model.Id == sessionId).OnClick();
            RunUntil(() => Board.Game != null && Board.Game.Id == sessionId && Screens.Current.Value == UIScreen.InGame, 120);
        }

        /// <summary>
        /// The player on turn refreshes, opens the session and moves (a winning move if there is one, else the
        /// longest step forward) until the turn has gone to the server or the game is over. False once it is over.
        /// </summary>
        protected bool Turn(Player p, int sessionId)
        {
            Use(p);
            // Fails at once if the server does not have this player on turn.
            Assert.Equal(p.Id, ServerGame(sessionId).TurnUserId);
            Refresh();
            Open(p, sessionId);
            // The board shows the state the opponent uploaded.
            var uploaded = ServerGame(sessionId).Payload;
            if (uploaded != null)
                Assert.Equal(uploaded["CurrentBoardState"]["Pieces"].Select(t => (int) t["Position"]["X"] * 8 + (int) t["Position"]["Y"]).OrderBy(i => i),
                    Board.Game.Board.Pieces.SelectMany(side => side).Select(piece => piece.Position.X * 8 + piece.Position.Y).OrderBy(i => i));
            while (true)
            {
                // Waits until the board accepts input or the server has passed the turn on. Either
                // the move was answered or it ended the player's turn.
                RunUntilAnswered(() => Board.AllowInput || ServerGame(sessionId).TurnUserId != p.Id);
                if (ServerGame(sessionId).TurnUserId != p.Id)
                    break;
                var board = Board.Game.Board;
                // Black aims for row 7 and white for row 0.
                var home = board.IsBlacksTurn ? 7 : 0;
                // A forced tower limits the candidates to its moves. Otherwise the side to move is
                // index 0 for black and 1 for white. Moves that reach home come first, then the
                // largest vertical distance. A white tower on row 2 with moves to rows 0 and 1
                // picks row 0.
                var move = (board.PieceToMove != null ? new[] { board.PieceToMove } : board.Pieces[board.IsBlacksTurn ? 0 : 1])
                    .SelectMany(piece => piece.GetPossibleMoves(board, false))
                    .OrderByDescending(m => m.EndPosition.Y == home).ThenByDescending(m => Math.Abs(m.EndPosition.Y - m.Piece.Position.Y)).First();
                if (move.EndPosition.Y == home)
                    NextSecond();
                Click(move);
                // Input stays off until the server answers the move.
                Assert.False(Board.AllowInput);
            }
            // Still running means the turn passed normally. Otherwise the test waits for the
            // game-over popup and closes it.
            if (ServerGame(sessionId).Status == GameServer.GameRecord.Running)
                return true;
            RunUntilAnswered(() => Popup != null && Popup.Title == "Game over");
            Popup.OnOk();
            return false;
        }

        /// <summary>Clicks the move's tower (unless it is the forced one) and then its field, or the pushed tower.</summary>
        private static void Click(KamisadoCore.Model.Interfaces.IMove move)
        {
            var pieces = Board.Pieces;
            // When a tower is forced it is already selected, so only the target is clicked.
            if (Board.Game.Board.PieceToMove == null)
                pieces.First(v => v.Piece.Position == move.Piece.Position).OnPointerClick(new PointerEventData(EventSystem.current));
            // A push move is made by clicking the tower being pushed, which stands at the end
            // position.
            if (move.Type == KamisadoCore.Model.Moves.MoveType.PushMove)
                pieces.First(v => v.Piece.Position == move.EndPosition).OnPointerClick(new PointerEventData(EventSystem.current));
            else
                Board.Fields[move.EndPosition.X, move.EndPosition.Y].OnPointerClick(new PointerEventData(EventSystem.current));
        }

        /// <summary>
        /// Session times are whole server seconds and a finished session is reported when it is newer than the last
        /// sync, so a game-ending move waits for the next second.
        /// </summary>
        protected static void NextSecond()
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // Polls every 10 ms until the Unix second changes, which takes at most about one
            // second.
            while (DateTimeOffset.UtcNow.ToUnixTimeSeconds() == now)
                System.Threading.Thread.Sleep(10);
        }

        public override void Dispose()
        {
            // Points the data path back to the test's base folder, instead of the last player's.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            base.Dispose();
        }
    }
}
