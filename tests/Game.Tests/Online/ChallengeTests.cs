/*
 * Plays one long scenario in which two players challenge each other through the opponent screens
 * and the test server. It covers a random challenge that is declined, a challenge by name that is
 * accepted, a friend challenge refused because a game with that friend is already running, and a
 * random challenge with no opponent left. Use picks the player who acts next, and Refresh is what
 * makes a new challenge or a changed status visible to them. Each step waits on frames until the
 * session list, the screen or the server store reaches the expected state.
 */
using System.Linq;
using Evolution.Interfaces;
using Evolution.UI.Popup;
using Evolution.UI.ViewControllers.Friends;
using Evolution.Webservice.Enums;
using UnityEngine;
using Xunit;

namespace Game.Tests.Online
{
    public class ChallengeTests : OnlineTest
    {
        [Fact]
        public void RandomFoundAndFriendChallengesReachTheOpponentWhoAnswers()
        {
            var alice = Join("alice");
            var bob = Join("bob");

            // A random opponent: the only other player gets the challenge on their next refresh and declines.
            Use(alice);
            Screens.ChangeScreen(UIScreen.FindOpponent);
            Press(Commands.ChallengeRandomUserCommand);
            // Sending creates the first session and returns to the Multiplayer screen; both must
            // hold before the waiting list is read.
            RunUntilAnswered(() => Sessions.GameSessions.Count == 1 && Screens.Current.Value == UIScreen.Multiplayer);
            var waiting = Buttons(alice.Lists.WaitingForAgreement).Single();
            Assert.Equal("bob", waiting.OpponentName);
            Assert.Equal("Waiting for reply", waiting.Status);
            Use(bob);
            // The challenge popup appears on bob's refresh, not before.
            Refresh();
            Assert.Equal("New challenge", Popup.Title);
            Assert.Equal("alice has challenged you. Do you accept?", Popup.Description);
            Popup.OnNo();
            // Declining is answered asynchronously, so alice refreshes only once the session reads
            // Rejected and then sees "Declined".
            RunUntilAnswered(() => Sessions.GameSessions.Values.Single().Status == SessionStatus.Rejected);
            Use(alice);
            Refresh();
            Assert.Equal("Declined", Buttons(alice.Lists.WaitingForAgreement).Single().Status);

            // A player found by name: accepted, the session runs for both.
            Screens.ChangeScreen(UIScreen.FindOpponent);
            // The search view is built by hand: "bo" is a partial name, and the list parent
            // receives one row per player found.
            var find = Child<FindPlayerViewController>(alice.Root, c =>
            {
                c.Input = Input("bo");
                c.ActivityIndicator = Indicator(alice.Root);
                c.Buttons = new GameObject("Buttons");
                c.UserElementPrefab = FriendPrefab;
                c.VerticalLayoutGroupTransform = Child<RectTransform>(alice.Root);
            });
            // One frame lets the new component start before Find is called.
            EngineHost.RunFrame();
            find.Find();
            // The partial name is expected to match exactly one player, bob.
            RunUntilAnswered(() => find.VerticalLayoutGroupTransform.childCount == 1);
            var found = find.VerticalLayoutGroupTransform.GetChild(0).GetComponent<FriendListButtonController>();
            found.OnClick();
            RunUntilAnswered(() => Sessions.GameSessions.Count == 2 && Screens.Current.Value == UIScreen.Multiplayer);
            // The highest id is taken as the new session, since the declined challenge holds the
            // lower one.
            var id = Sessions.GameSessions.Keys.Max();
            Use(bob);
            Refresh();
            Popup.OnOk();
            RunUntilAnswered(() => Sessions.GetGameSession(id).Status == SessionStatus.WaitingForOpponentsTurn);
            // After accepting, bob waits for alice, and her refresh turns the same session into
            // her turn; neither has scored yet.
            Assert.Equal("Opponent's turn (0-0)", Buttons(bob.Lists.RunningSessions).Single().Status);
            Use(alice);
            Refresh();
            Assert.Equal(SessionStatus.UsersTurn, Sessions.GetGameSession(id).Status);
            Assert.Equal("Your turn (0-0)", Buttons(alice.Lists.RunningSessions).Single().Status);

            // A friend from the friend list while a game with them runs: the "already running" popup.
            var added = false;
            // Making bob a friend gives the friend list the one row clicked below.
            Service<IFriendManager>().AddFriend(found.Model, () => added = true);
            RunUntilAnswered(() => added);
            Screens.ChangeScreen(UIScreen.FindOpponent);
            var friends = FriendList(alice);
            RunUntilAnswered(() => friends.ListTransform.childCount == 1);
            friends.ListTransform.GetChild(0).GetComponent<FriendListButtonController>().OnClick();
            // The popup can be null until the server answers, hence the null check.
            RunUntilAnswered(() => Popup != null && Popup.Title == "Game already running");
            Popup.OnOk();
            Assert.Equal(UIScreen.FindOpponent, Screens.Current.Value);

            // No random opponent without a running game left: the popup closes and nothing else happens.
            Press(Commands.ChallengeRandomUserCommand);
            // With no other player free, the popup only closes: no new game reaches the server and
            // the screen stays FindOpponent.
            RunUntilAnswered(() => CurrentPopup == null);
            Settle();
            Assert.Equal(2, Server.Store.Games.Count);
            Assert.Equal(UIScreen.FindOpponent, Screens.Current.Value);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
