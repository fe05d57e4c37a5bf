/*
 * Checks giving up a running game from both sides: bob first refuses the confirmation, leaving the
 * server game running, then confirms, which ends it on the server and returns him to the
 * Multiplayer screen. Each player's finished list then shows the forfeit from their own side, and
 * alice wins.
 */
using System.Linq;
using Evolution.UI;
using Evolution.Webservice.Enums;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests.Online
{
    public class ForfeitTests : OnlineTest
    {
        [Fact]
        public void ConfirmedForfeitEndsTheGameAndTheOpponentSeesItWon()
        {
            var alice = Join("alice");
            var bob = Join("bob");
            var id = Running(alice, bob);
            // Alice's turn must succeed first, so bob then opens a game in progress.
            Assert.True(Turn(alice, id));

            Use(bob);
            Refresh();
            Open(bob, id);
            Press(Commands.ForfeitMatchCommand);
            Assert.Equal("Give up", Popup.Title);
            // Refusing changes nothing on the server.
            Popup.OnNo();
            Assert.Equal(GameRecord.Running, ServerGame(id).Status);
            Press(Commands.ForfeitMatchCommand);
            Popup.OnOk();
            RunUntilAnswered(() => ServerGame(id).Status == GameRecord.Ended && Screens.Current.Value == UIScreen.Multiplayer);
            Assert.True(Sessions.GetGameSession(id).UserGaveUp);
            Refresh();
            Assert.Equal("You gave up", Buttons(bob.Lists.FinishedSessions).Single().Status);

            Use(alice);
            Refresh();
            var session = Sessions.GetGameSession(id);
            Assert.Equal(SessionStatus.OpponentGaveUp, session.Status);
            // Alice's session is over with a positive rating change, and the server records her as
            // winner.
            Assert.True(session.IsOver && session.MyDeltaElo > 0);
            Assert.Equal("bob gave up", Buttons(alice.Lists.FinishedSessions).Single().Status);
            Assert.Empty(Buttons(alice.Lists.RunningSessions));
            Assert.Equal(alice.Id, ServerGame(id).WinnerId);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
