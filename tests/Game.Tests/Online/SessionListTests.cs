/*
 * Checks how the session lists are synchronized and ordered. A pull-down drag, regaining focus and
 * the refresh button each sync the lists. Server games are placed in the store directly with
 * chosen times, so the running list shows newest first with hour or day ages. Finished sessions
 * ignore clicks, while a running one opens its board with the player to move.
 */
using System.Linq;
using Evolution.UI;
using GameServer;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.Online
{
    public class SessionListTests : OnlineTest
    {
        [Fact]
        public void PullToRefreshAndFocusSyncTheListsNewestFirstAndAClickOpensTheBoard()
        {
            var alice = Join("alice");
            var bob = Join("bob");
            Use(alice);
            var now = (int) System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            GameRecord older, oldest;
            lock (Server.Store)
            {
                // The three running games are 3 h 10 min, 2 d 1 h and 1 min old. The rejected and
                // ended games go to the finished list instead.
                older = Server.Store.NewGame(alice.Id, bob.Id, GameRecord.Running, now - 3 * 3600 - 600);
                oldest = Server.Store.NewGame(bob.Id, alice.Id, GameRecord.Running, now - 2 * 86400 - 3600);
                Server.Store.NewGame(alice.Id, bob.Id, GameRecord.Running, now - 60);
                Server.Store.NewGame(alice.Id, bob.Id, GameRecord.Rejected, now - 30);
                Server.Store.NewGame(bob.Id, alice.Id, GameRecord.Ended, now - 20).GaveUpUserId = bob.Id;
                Server.Store.NewGame(alice.Id, bob.Id, GameRecord.Ended, now - 10).GaveUpUserId = bob.Id;
            }

            // Pulled down past the threshold: UpdateSessionListCommand synchronizes.
            var drag = alice.Lists.RefreshDrag;
            // The pull is 0.6 of the screen height divided by the drag's Speed. The test relies on
            // this exceeding the refresh threshold.
            drag.OnDrag(new PointerEventData(EventSystem.current) { delta = new Vector2(0, -0.6f * Screen.height / drag.Speed) });
            drag.OnEndDrag(new PointerEventData(EventSystem.current));
            Assert.Equal("Synchronizing...", ((LoadingPopupView) CurrentPopup).Model);
            RunUntilAnswered(() => alice.Lists.RunningSessions.childCount == 3 && CurrentPopup == null);
            var buttons = Buttons(alice.Lists.RunningSessions);
            // Ages are whole units rounded down: 1 min shows "0 h", 3 h 10 min shows "3 h", and 2
            // d 1 h shows "2 d".
            Assert.Equal(new[] { "0 h", "3 h", "2 d" }, buttons.Select(b => b.LastResponseTime));
            // The one game the second player created shows the opponent on turn.
            Assert.Equal(new[] { "Your turn (0-0)", "Your turn (0-0)", "Opponent's turn (0-0)" }, buttons.Select(b => b.Status));

            // Bob accepts another challenge meanwhile; the app gets the focus back and that game comes first.
            GameRecord accepted;
            lock (Server.Store)
                accepted = Server.Store.NewGame(alice.Id, bob.Id, GameRecord.Running, now);
            // BroadcastMessage calls OnApplicationFocus on every component under the root, as
            // regaining focus would.
            alice.Root.BroadcastMessage("OnApplicationFocus", true);
            RunUntilAnswered(() => alice.Lists.RunningSessions.childCount == 4 && CurrentPopup == null);
            // Newest first: the just-accepted game, then the one from a minute ago, then the 3 h
            // and 2 d games.
            Assert.Equal(new[] { accepted.Id, buttons[0].Model.Id, older.Id, oldest.Id }, Buttons(alice.Lists.RunningSessions).Select(b => b.Model.Id));

            // The refresh button pressed twice: each press's loading popup closes with its own answer.
            Press(Commands.UpdateSessions);
            Press(Commands.UpdateSessions);
            // Both requests must be answered. Afterwards no loading popup is left open.
            Settle();
            Assert.Null(CurrentPopup);

            // A finished session does nothing when clicked.
            Assert.Equal(3, alice.Lists.FinishedSessions.childCount);
            foreach (var finished in Buttons(alice.Lists.FinishedSessions))
                finished.OnClick();
            Assert.Equal(UIScreen.Multiplayer, Screens.Current.Value);

            // The first running button is the newest game.
            Buttons(alice.Lists.RunningSessions)[0].OnClick();
            RunUntilAnswered(() => Screens.Current.Value == UIScreen.InGame);
            Assert.Equal(accepted.Id, Board.Game.Id);
            Assert.True(Board.AllowInput);
            Assert.Same(Sessions.GetGameSession(accepted.Id), Sessions.GameSession);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
