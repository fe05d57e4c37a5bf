/*
 * UI tests for the ranking screens. Each test builds players and real matches through Matches,
 * then puts a view controller in the scene with the children and prefabs it needs. It waits with
 * RunUntilAnswered until the answer has filled the view, and then checks texts, pie slices, ranks,
 * highlighting and popups. The player of this app comes from Me; every other player comes from
 * Other, which uses a separate client on Server.Url. Every test ends by asserting that the engine
 * host recorded no exceptions.
 */
using System.Linq;
using Evolution;
using Evolution.Ranking;
using Evolution.UI.Popup;
using Evolution.UI.ViewControllers;
using Evolution.UI.ViewControllers.Ranking;
using Evolution.Webservice;
using Evolution.Webservice.Interfaces;
using Game.Tests.UI;
using Game.Tests.Web;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Ranking
{
    public class RankingScreenTests : GameTest
    {
        /// <summary>
        /// This colour is handed to every rank row as PlayerHighlight. The list tests find the own
        /// row by comparing each row's image colour with it.
        /// </summary>
        private static readonly Color Highlight = new Color(1f, 0.8f, 0f, 1f);

        public RankingScreenTests()
        {
            // Every test registers players with postcodes from AddPlaces, so the places are stored
            // before any test body runs.
            Matches.AddPlaces(Server.Store);
        }

        /// <summary>The player of this app (Preloader's services), registered after the game has started.</summary>
        private IWebserviceManager Me(string name, string zipcode = "80331")
        {
            // The game is started first. The player is then registered through the app's
            // authorization service, and the app's own manager is returned.
            StartGame(0f, true, UIScreen.ChangeProfile);
            Matches.Register(WebService<IUserAuthorization>(), name, zipcode);
            return Service<IWebserviceManager>();
        }

        /// <summary>Another player on their own client.</summary>
        private IWebserviceManager Other(string name, string zipcode = "80331")
        {
            // A separate client on the test server's address. Its manager serves as the other side
            // in Matches.Finish.
            var client = new Client(Server.Url, false);
            Matches.Register(client.Auth, name, zipcode);
            return client.Manager;
        }

        private static GameObject Node(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// A stats view with the pie chart child and line prefab it renders results into. It is
        /// used both in the own-stats scene and inside the opponent stats popup.
        /// </summary>
        private ResultsStatsViewController ResultsView(GameObject parent)
        {
            var view = Child<ResultsStatsViewController>(parent);
            view.PieChartController = Child<UIPieChartController>(view.gameObject);
            view.ResultLinePrefab = Asset<ResultLineView>("ResultLine");
            return view;
        }

        private static string[] Lines(Transform parent)
        {
            // Inactive lines are included, so the check sees every line the view created.
            return parent.GetComponentsInChildren<ResultLineView>(true).Select(l => l.Text).ToArray();
        }

        private static float[] Pie(UIPieChartController chart)
        {
            // Collects the fill amount of every Image under the chart, inactive ones too, in
            // hierarchy order.
            return chart.GetComponentsInChildren<Image>(true).Select(i => i.fillAmount).ToArray();
        }

        private static string Percent(string format, float value)
        {
            // Formats with the current culture, so the expected lines follow its percent notation
            // instead of a fixed one.
            return string.Format(format, value);
        }

        private GameObject RankRow(GameObject stats = null)
        {
            // An Image is added to the row prefab so the highlight colour has something to show
            // on. StatsPrefab stays null unless a test wants rows that open opponent stats.
            var row = Asset<UserRankElementViewController>("RankRow");
            var controller = row.GetComponent<UserRankElementViewController>();
            controller.Image = row.AddComponent<Image>();
            controller.PlayerHighlight = Highlight;
            controller.StatsPrefab = stats;
            return row;
        }

        private static RankingListPopulator RankingList(RankingType type, GameObject row)
        {
            return SceneObject<RankingListPopulator>(p => { p.RankType = type; p.RankingListElement = row; });
        }

        private static UserRankElementViewController[] Rows(RankingListPopulator list)
        {
            return list.GetComponentsInChildren<UserRankElementViewController>(true);
        }

        [Fact]
        public void OwnStatistics_WonLostDrawnTotalPerfectAndWorldRank()
        {
            // alice wins 3:0, loses 1:3 to bob, draws 2:2 and wins 3:2. That is two wins, one draw
            // and one loss in four games, or 50 %, 25 % and 25 %.
            var me = Me("alice");
            var bob = Other("bob");
            Matches.Finish(me, bob, 3, 0);
            Matches.Finish(bob, me, 3, 1);
            Matches.Finish(me, bob, 2, 2);
            Matches.Finish(me, bob, 3, 2);

            var stats = SceneObject<PlayerStatsViewController>(s =>
            {
                s.Content = Node(s.gameObject, "Content");
                s.ResultsStatsViewController = ResultsView(s.Content);
                s.WorldRankViewController = Child<RankViewController>(s.Content);
            });
            // Until the statistics arrive, the content stays hidden and a loading popup is shown.
            // Both are checked before the wait.
            Assert.False(stats.Content.activeSelf);
            Assert.IsType<LoadingPopupView>(CurrentPopup);
            RunUntilAnswered(() => stats.Content.activeSelf);

            var results = stats.ResultsStatsViewController;
            Assert.Equal(new[] { Percent("Won: 2 ({0:P0})", 0.5f), Percent("Draw: 1 ({0:P0})", 0.25f), Percent("Lost: 1 ({0:P0})", 0.25f) }, Lines(results.transform));
            Assert.Equal("Finished games: 4", results.TotalMatches);
            // Only the 3:0 win leaves the opponent without a point, and exactly one perfect game
            // is expected.
            Assert.Equal("Perfect games: 1", results.TotalPerfectMatches);
            Assert.Equal(new[] { 0.5f, 0.25f, 0.25f }, Pie(results.PieChartController));
            // With two wins to bob's one, alice is first of the two registered players.
            Assert.Equal(new[] { 1, 2 }, new[] { stats.WorldRankViewController.MyRank, stats.WorldRankViewController.MaxRank });
            // Once the answer has arrived, the loading popup is gone.
            Assert.Null(CurrentPopup);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void FriendStatistics_PvpResultsPerOpponent()
        {
            var me = Me("alice");
            var bob = Other("bob");
            var carol = Other("carol");
            // Against bob, alice has one win and one loss; against carol, one 2:2 draw.
            Matches.Finish(me, bob, 3, 0);
            Matches.Finish(bob, me, 3, 1);
            Matches.Finish(carol, me, 2, 2);
            // The friend element prefab is completed here with a chart, a legend parent and a
            // legend line prefab before the populator uses it.
            var element = Asset<FriendStatsViewController>("FriendStats");
            var prefab = element.GetComponent<FriendStatsViewController>();
            prefab.PieChartController = Child<UIPieChartController>(element);
            prefab.PieChartLegend = Node(element, "Legend").transform;
            prefab.LegendPrefab = Asset<ResultLineView>("LegendLine");

            var populator = SceneObject<FriendStatsPopulator>(p =>
            {
                p.Content = Node(p.gameObject, "Content").transform;
                p.FriendStatsElement = element;
            });
            // There is one element per opponent alice has played, so two children mean both
            // friends have arrived.
            RunUntilAnswered(() => populator.Content.childCount == 2);

            var friends = populator.Content.GetComponentsInChildren<FriendStatsViewController>(true);
            Assert.Equal(new[] { "bob", "carol" }, friends.Select(f => f.Name));
            // Friend legends use one decimal place and list Won, Lost, Draw. For bob that is one
            // win and one loss out of two games, 50 % each, and no draws.
            Assert.Equal(new[] { Percent("Won: 1 ({0:P1})", 0.5f), Percent("Lost: 1 ({0:P1})", 0.5f), Percent("Draw: 0 ({0:P1})", 0f) },
                Lines(friends[0].PieChartLegend));
            // carol's single game was a draw, and her chart shows one full slice and two empty
            // ones.
            Assert.Equal(new[] { 1f, 0f, 0f }, Pie(friends[1].PieChartController));
            Assert.False(populator.NoResultsFound);
            Assert.Null(CurrentPopup);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void RankingLists_WorldStateAndCityWithTheOwnRowHighlighted()
        {
            var me = Me("alice");
            var bob = Other("bob", "90402");
            var carol = Other("carol");
            Other("dave", "10115");
            // The postcodes put alice and carol in Munich, bob in Nuremberg (also Bavaria) and
            // dave in Berlin. alice beats bob and loses to carol, and dave plays no match.
            Matches.Finish(me, bob, 3, 0);
            Matches.Finish(carol, me, 3, 1);
            // One row prefab serves all three lists.
            var row = RankRow();

            var world = RankingList(RankingType.World, row);
            // Each list is waited for before the next one is created. The world list holds all
            // four players, Bavaria three and Munich two.
            RunUntilAnswered(() => Rows(world).Length == 4);
            var state = RankingList(RankingType.State, row);
            RunUntilAnswered(() => Rows(state).Length == 3);
            var city = RankingList(RankingType.City, row);
            RunUntilAnswered(() => Rows(city).Length == 2);

            // carol, with one win, leads. dave, without games, is expected above alice (one win,
            // one loss) and bob (one loss).
            Assert.Equal(new[] { "carol:1", "dave:2", "alice:3", "bob:4" }, Rows(world).Select(r => r.Name + ":" + r.Rank));
            Assert.Equal(new[] { "carol:1", "alice:2", "bob:3" }, Rows(state).Select(r => r.Name + ":" + r.Rank));
            Assert.Equal(new[] { "carol:1", "alice:2" }, Rows(city).Select(r => r.Name + ":" + r.Rank));
            // Bavaria and Munich are the region of alice's postcode 80331 in AddPlaces.
            Assert.Equal(new[] { "Bavaria", "Munich" }, new[] { state.State, city.City });
            foreach (var list in new[] { world, state, city })
                Assert.Equal(new[] { "alice" }, Rows(list).Where(r => r.Image.color == Highlight).Select(r => r.Name));
            Assert.Null(CurrentPopup);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void RankingList_WithoutPostcodeAsksForItAndYesOpensTheProfile()
        {
            // alice registers with an empty postcode, so there is no city for her.
            Me("alice", "");
            var city = RankingList(RankingType.City, RankRow());

            // Instead of rows, the list raises a popup asking for the postcode. Accepting it
            // switches from the main menu to the profile screen.
            Assert.Equal("No postcode", Popup.Title);
            Assert.Equal("This ranking needs your postcode. Do you want to enter it now?", Popup.Description);
            Popup.OnOk();
            Changed(UIScreen.ChangeProfile, UIScreen.MainMenu);
            // The list stays without rows.
            Assert.Empty(Rows(city));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void RankingEntry_OpensTheOpponentStatistics()
        {
            var me = Me("alice");
            var bob = Other("bob");
            // From bob's side, he loses 0:3, wins 3:1 and draws 1:1, a third each. His only win
            // let alice score, so none of his games is perfect.
            Matches.Finish(me, bob, 3, 0);
            Matches.Finish(bob, me, 3, 1);
            Matches.Finish(bob, me, 1, 1);
            var popup = Asset<OpponentStatsViewController>("OpponentStats");
            var results = ResultsView(popup);
            popup.GetComponent<OpponentStatsViewController>().ResultsStatsView = results;
            // The opponent stats popup prefab is passed as the rows' StatsPrefab, so clicking a
            // row can open it.
            var world = RankingList(RankingType.World, RankRow(popup));
            RunUntilAnswered(() => Rows(world).Length == 2);

            Rows(world).Single(r => r.Name == "bob").OnClick();
            // Clicking first shows a loading popup. The stats popup appears only once bob's
            // statistics have arrived.
            Assert.Empty(Object.FindObjectsOfType<OpponentStatsViewController>());
            Assert.IsType<LoadingPopupView>(CurrentPopup);
            RunUntilAnswered(() => Object.FindObjectsOfType<OpponentStatsViewController>().Length == 1);

            var stats = Object.FindObjectOfType<OpponentStatsViewController>();
            // The opened stats controller is itself the current popup.
            Assert.Same(stats, CurrentPopup);
            Assert.Equal("bob", stats.Username);
            Assert.Equal(new[] { Percent("Won: 1 ({0:P0})", 1 / 3f), Percent("Draw: 1 ({0:P0})", 1 / 3f), Percent("Lost: 1 ({0:P0})", 1 / 3f) },
                Lines(stats.ResultsStatsView.transform));
            Assert.Equal("Finished games: 3", stats.ResultsStatsView.TotalMatches);
            Assert.Equal("Perfect games: 0", stats.ResultsStatsView.TotalPerfectMatches);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
