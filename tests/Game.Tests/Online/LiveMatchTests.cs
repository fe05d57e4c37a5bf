/*
 * Checks that two players who ask for a live match are paired into one server game. The first
 * player waits in the server's live queue. The second player's search finds them, and both
 * searches then offer to go to the game. Entering the game gives the first player the move and
 * leaves the second waiting.
 */
using Evolution.UI;
using Evolution.UI.Popup;
using Evolution.Webservice.Enums;
using UnityEngine;
using Xunit;

namespace Game.Tests.Online
{
    public class LiveMatchTests : OnlineTest
    {
        /// <summary>
        /// Opens the live match popup through its command and runs one frame so the indicator shows
        /// its searching text. It then returns the popup's controller.
        /// </summary>
        private CreateLiveMatchViewController FindLiveMatch()
        {
            Press(Commands.FindLiveMatch);
            var view = ((LiveMatchPoup) CurrentPopup).GetComponent<CreateLiveMatchViewController>();
            EngineHost.RunFrame();
            Assert.Equal("Looking for a player...", view.ActivityIndicator.Text);
            return view;
        }

        [Fact]
        public void BothPlayersAskForALiveMatchAreGivenOneSessionAndGoToIt()
        {
            var alice = Join("alice");
            var bob = Join("bob");
            Use(alice);
            var aliceSearch = FindLiveMatch();
            // The test waits until the first player is in the server queue before the second
            // searches. This way the second search pairs with the first player instead of both
            // players queueing.
            RunUntilAnswered(() => Server.Store.LiveQueue.ContainsKey(alice.Id));
            Use(bob);
            var bobSearch = FindLiveMatch();
            RunUntilAnswered(() => bobSearch.ButtonLabel.text == "Go to game");
            Assert.Equal("Opponent found!", bobSearch.ActivityIndicator.Text);
            // A rotation speed of zero means the spinner has stopped once a match is found.
            Assert.Equal(0, bobSearch.ActivityIndicator.RotationSpeed);
            Use(alice);
            RunUntilAnswered(() => aliceSearch.ButtonLabel.text == "Go to game");

            // Once the label reads "Go to game", Cancel takes the player into the game instead of
            // leaving.
            aliceSearch.Cancel();
            RunUntilAnswered(() => Screens.Current.Value == UIScreen.InGame);
            var id = Board.Game.Id;
            Assert.Null(CurrentPopup);
            Assert.Equal(SessionStatus.UsersTurn, Sessions.GameSession.Status);
            Assert.Equal("bob", Sessions.GameSession.MyOpponentsName);
            Assert.True(Board.AllowInput);
            Use(bob);
            bobSearch.Cancel();
            RunUntilAnswered(() => Screens.Current.Value == UIScreen.InGame);
            Assert.Equal(id, Board.Game.Id);
            Assert.Equal(SessionStatus.WaitingForOpponentsTurn, Sessions.GameSession.Status);
            Assert.False(Board.AllowInput);
            // Both players ended up in the same board id and only one game exists on the server.
            Assert.Single(Server.Store.Games);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
