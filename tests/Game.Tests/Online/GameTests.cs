/*
 * Plays a whole online game by alternating Turn between the two players until the server marks the
 * game as ended. Each player then reads the game-over popup and the finished-session entry, and
 * clears the finished list. Both players' cached sessions must end up empty. The winner's rating
 * must end up above the loser's.
 */
using System.Linq;
using Evolution.Webservice.Enums;
using UnityEngine;
using Xunit;

namespace Game.Tests.Online
{
    public class GameTests : OnlineTest
    {
        [Fact]
        public void MovesAlternateThroughTheServerUntilOneWinsThenBothGetTheResultAndEmptyTheirLists()
        {
            var alice = Join("alice");
            var bob = Join("bob");
            var id = Running(alice, bob);

            var players = new[] { alice, bob };
            var turns = 0;
            // Turn is called before the cap is checked, so at most 201 turns run. The loop stops
            // as soon as Turn reports the game over.
            while (Turn(players[turns % 2], id) && turns < 200)
                turns++;
            var game = ServerGame(id);
            Assert.Equal(GameServer.GameRecord.Ended, game.Status);
            // Requiring more than two turns shows that the turn went back and forth through the
            // server more than once.
            Assert.True(turns > 2);
            var winner = game.WinnerId == alice.Id ? alice : bob;
            var loser = winner == alice ? bob : alice;

            // The emptied list drops sessions whose last answer is not newer than the (whole second) time of emptying.
            NextSecond();
            foreach (var p in new[] { winner, loser })
            {
                Use(p);
                Refresh();
                var delta = Sessions.GetGameSession(id).MyDeltaElo;
                Assert.Equal("Game over", Popup.Title);
                // Own name first, then the other name. For the winner, loser.Name is unchanged,
                // giving "winner vs. loser". For the loser, replacing their own name with the
                // winner's gives "loser vs. winner".
                Assert.StartsWith(p.Name + " vs. " + loser.Name.Replace(p.Name, winner.Name), Popup.Description);
                Assert.EndsWith(p == winner ? "You won! Your rating changes by " + delta + "." : "You lost. Your rating changes by " + delta + ".", Popup.Description);
                Popup.OnOk();
                var finished = Buttons(p.Lists.FinishedSessions).Single();
                // A won game shows the winner's score as 3 in the first position.
                Assert.StartsWith(p == winner ? "Won (3-" : "Lost (", finished.Status);
                finished.OnClick();
                Assert.Empty(Buttons(p.Lists.RunningSessions));

                Child<EmptyFinishiedSessionsListButton>(p.Root).OnClick();
                Assert.Equal("Clear list", Popup.Title);
                Popup.OnOk();
                RunUntilAnswered(() => p.Lists.FinishedSessions.childCount == 0);
                Refresh();
                // A refresh after clearing brings back nothing, because every session is dropped
                // by the time rule above.
                Assert.Empty(Sessions.GameSessions);
            }
            Assert.True(Server.Store.User(winner.Id).Elo > Server.Store.User(loser.Id).Elo);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
