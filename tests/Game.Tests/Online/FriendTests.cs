/*
 * Checks the friend search and the friend list of one player while a second player is also joined.
 * Adding or removing a friend has to be confirmed in a popup. The server's friend list has to
 * follow each confirmed change, and a search must leave out players who are already friends. Cells
 * reads the search results back from the list transform of the view controller.
 */
using System.Linq;
using Evolution.UI.ViewControllers.Friends;
using UnityEngine;
using Xunit;

namespace Game.Tests.Online
{
    public class FriendTests : OnlineTest
    {
        /// <summary>
        /// Returns one entry per child of the list transform, in child order. The entry is null for
        /// any child that lacks a FriendListButtonController.
        /// </summary>
        private FriendListButtonController[] Cells(FindFriendViewController find)
        {
            return Enumerable.Range(0, find.ListTransform.childCount).Select(i => find.ListTransform.GetChild(i).GetComponent<FriendListButtonController>()).ToArray();
        }

        [Fact]
        public void SearchFindsPlayersWhoAreAddedAndRemovedAfterConfirmation()
        {
            var alice = Join("alice");
            var bob = Join("bob");
            Use(alice);
            // The controller is built by hand with fresh objects in place of scene references. The
            // query is in upper case while the expected match is lower case, so the search has to
            // ignore case.
            var find = Child<FindFriendViewController>(alice.Root, c =>
            {
                c.ActivityIndicator = new GameObject("Indicator");
                c.NoFriendsFoundText = new GameObject("NoFriendsFound");
                c.FriendCellPrefab = FriendPrefab;
                c.ListTransform = Child<RectTransform>(alice.Root);
                c.SearchField = Input("BO");
            });
            find.FindFriends();
            // The indicator turns on at once, before any answer from the server arrives.
            Assert.True(find.ActivityIndicator.activeSelf);
            RunUntilAnswered(() => !find.ActivityIndicator.activeSelf);
            var cell = Cells(find).Single();
            Assert.Equal("bob", cell.NameLabel.text);
            Assert.True(cell.AddButtonGameObject.activeSelf && !cell.RemoveButtonGameObject.activeSelf);

            cell.AddFriend();
            Assert.Equal("Do you want to add bob to your friends?", Popup.Description);
            // Declining closes the popup, so adding needs a second AddFriend call. The final
            // server list holds a single entry, which shows that the declined popup added nothing.
            Popup.OnNo();
            cell.AddFriend();
            Popup.OnOk();
            RunUntilAnswered(() => cell.RemoveButtonGameObject.activeSelf);
            Assert.False(cell.AddButtonGameObject.activeSelf);
            Assert.Equal(new[] { bob.Id }, Server.Store.User(alice.Id).Friends);

            // A friend is left out of the next search.
            find.FindFriends();
            RunUntilAnswered(() => !find.ActivityIndicator.activeSelf);
            // One more frame runs before counting, so cells the controller removes while handling
            // the answer are gone from the hierarchy.
            EngineHost.RunFrame();
            Assert.Empty(Cells(find));
            // An empty result that comes only from filtering out existing friends does not show
            // the no-friends-found text.
            Assert.False(find.NoFriendsFoundText.activeSelf);

            // Removed from the friend list; the element leaves the list.
            var friends = FriendList(alice);
            // The friend list loads on its own once it is created. Its one element is the friend
            // added above.
            RunUntilAnswered(() => friends.ListTransform.childCount == 1);
            var element = friends.ListTransform.GetChild(0).GetComponent<FriendListButtonController>();
            Assert.True(element.RemoveButtonGameObject.activeSelf);
            element.RemoveFriend();
            Assert.Equal("Remove friend", Popup.Title);
            Popup.OnOk();
            RunUntilAnswered(() => friends.ListTransform.childCount == 0);
            Assert.Empty(Server.Store.User(alice.Id).Friends);
            find.FindFriends();
            // Once removed, the same player turns up again in the search.
            RunUntilAnswered(() => !find.ActivityIndicator.activeSelf && find.ListTransform.childCount == 1);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
