/*
 * Calls the ranking service of a logged-in web client directly. Four players register in three
 * places and finish three matches between them, and each response is compared with the numbers
 * those matches yield. The last part clears the server's sessions and repeats the calls against
 * that state.
 */
using System.Linq;
using Evolution.Ranking;
using Evolution.Ranking.RestModel;
using Evolution.Social;
using Evolution.Webservice.RestModels;
using Game.Tests.Web;
using Xunit;

namespace Game.Tests.Ranking
{
    public class RankingServiceTests : WebTest
    {
        /// <summary>The service calls no screen makes: own state and city rank, regional stats, map stats and minigame scores; logged out, each call reports null.</summary>
        [Fact]
        public void RegionalMapsAndMinigameScores()
        {
            // The places are added first, so the postcodes given at registration belong to Munich,
            // Nuremberg and Berlin.
            Matches.AddPlaces(Server.Store);
            var bob = Registered(NewClient(), "bob", "90402");
            var carol = Registered(NewClient(), "carol", "80331");
            Registered(NewClient(), "dave", "10115");
            Registered(Player, "alice", "80331");
            // alice beats bob, carol beats alice, and bob and carol draw. In Bavaria, alice and
            // carol have one win each, and bob and carol one draw each.
            Matches.Finish(Player.Manager, bob.Manager, 3, 0);
            Matches.Finish(carol.Manager, Player.Manager, 3, 1);
            Matches.Finish(bob.Manager, carol.Manager, 2, 2);
            var ranking = Player.Ranking;

            var regional = Wait<GetRegionalStatsResponse>(back => ranking.GetRegionalStats("Bavaria", 10, back));
            Assert.Equal(new[] { "alice:1", "carol:1" }, regional.MostWon.Select(p => p.Key + ":" + p.Value));
            Assert.Equal(new[] { "bob:1", "carol:1" }, regional.MostDrawn.Select(p => p.Key + ":" + p.Value));
            // Munich's players took part in four games (two for alice, two for carol); Nuremberg's
            // bob took part in two.
            Assert.Equal(new[] { "Munich:4", "Nuremberg:2" }, regional.TopDistricts.Select(p => p.Key + ":" + p.Value));
            // carol leads with a win and a draw. The top players are keyed by their rank as a
            // string.
            Assert.Equal("carol", regional.TopPlayers["1"].Name);
            Assert.Empty(regional.CategoryStats);

            var map = Wait<GetRegionalMapStatsResponse>(back => ranking.GetRegionalMapStats("Bavaria", 10, back));
            Assert.Equal(new[] { "Munich:1", "Nuremberg:2" }, map.BestCities.TopCities.Select(c => c.City + ":" + c.Rank));
            // Munich's totals add alice and carol together: won 1 + 1 = 2, lost 1, drawn 1, four
            // games in all.
            Assert.Equal(new object[] { "Munich", 2, 1, 1, 4 }, new object[] { map.BestCities.MyCity.City, map.BestCities.MyCity.Won,
                map.BestCities.MyCity.Lost, map.BestCities.MyCity.Drawn, map.BestCities.MyCity.Total });
            Assert.Equal(new object[] { "alice", "Munich" }, new object[] { map.BestPlayers.MyInfo.Name, map.BestPlayers.MyInfo.District });
            // The coordinates are the ones stored by AddPlaces, compared to two decimal places.
            Assert.Equal(48.14, map.MostMatches["Munich"].Latitude, 2);

            // true groups the country by state (Bavaria, Berlin); false groups it by city (three
            // cities).
            var byState = Wait<GetRegionalMapStatsResponse>(back => ranking.GetCountryMapStats("DE", true, back));
            Assert.Equal(new[] { "Bavaria", "Berlin" }, byState.BestCities.TopCities.Select(c => c.City));
            var byCity = Wait<GetRegionalMapStatsResponse>(back => ranking.GetCountryMapStats("DE", false, back));
            Assert.Equal(3, byCity.BestCities.TopCities.Count);
            var world = Wait<GetRegionalMapStatsResponse>(back => ranking.GetWorldMapStats(back));
            // In the world map the own entry is the country DE, and four best players are listed.
            Assert.Equal(new object[] { "DE", 4 }, new object[] { world.BestCities.MyCity.City, world.BestPlayers.BestPlayers.Count });

            // UpdateMinigameScore answers with the rank after the update. alice's 50 is first,
            // bob's 70 is first for him, and alice's later 40 leaves her second behind 70.
            Assert.Equal(1, Wait<int>(back => ranking.UpdateMinigameScore(50, "memory", back)));
            Assert.Equal(1, Wait<int>(back => bob.Ranking.UpdateMinigameScore(70, "memory", back)));
            Assert.Equal(2, Wait<int>(back => ranking.UpdateMinigameScore(40, "memory", back)));
            var highscores = Wait<MiniGameHighscore[]>(back => ranking.GetMinigameRankingList("memory", back));
            // The list keeps alice's 50, not the lower 40 she sent afterwards.
            Assert.Equal(new[] { "bob:70:1", "alice:50:2" }, highscores.Select(h => h.Name + ":" + h.Score + ":" + h.Rank));
            var mine = Wait<GetMinigameScoresResponse>(back => ranking.GetMinigameScores(back)).Scores.Single();
            Assert.Equal(new object[] { "memory", 50 }, new object[] { mine.Game, mine.Score });

            var state = Wait<GetStateRankResponse>(back => ranking.GetStateRank("80331", back));
            // alice is second of three in Bavaria behind carol, and second of two in Munich.
            Assert.Equal(new object[] { 2, 3, "Bavaria" }, new object[] { state.MyRank, state.MaxRank, state.FederalState });
            var city = Wait<GetDistrictRankResponse>(back => ranking.GetDistrictRank("80331", back));
            Assert.Equal(new object[] { 2, 2, "Munich" }, new object[] { city.MyRank, city.MaxRank, city.City });

            // With the server's sessions gone, every call below runs without a valid session. The
            // score update then reports 0 instead of a rank.
            Server.Store.Sessions.Clear();
            Assert.Null(Wait<GetRegionalStatsResponse>(back => ranking.GetRegionalStats("Bavaria", 10, back)));
            Assert.Null(Wait<GetRegionalMapStatsResponse>(back => ranking.GetRegionalMapStats("Bavaria", 10, back)));
            Assert.Null(Wait<GetRegionalMapStatsResponse>(back => ranking.GetCountryMapStats("DE", true, back)));
            Assert.Null(Wait<GetRegionalMapStatsResponse>(back => ranking.GetWorldMapStats(back)));
            Assert.Null(Wait<MiniGameHighscore[]>(back => ranking.GetMinigameRankingList("memory", back)));
            Assert.Null(Wait<GetMinigameScoresResponse>(back => ranking.GetMinigameScores(back)));
            Assert.Null(Wait<GetUserRankResponse>(back => ranking.GetWorldRank(back)));
            Assert.Null(Wait<GetStateRankResponse>(back => ranking.GetStateRank("10115", back)));
            Assert.Null(Wait<GetDistrictRankResponse>(back => ranking.GetDistrictRank("10115", back)));
            Assert.Null(Wait<UserRankElement[]>(back => ranking.GetWorldRankingList(50, back)));
            Assert.Null(Wait<GetRankingStateListResponse>(back => ranking.GetStateRankingList(50, "10115", back)));
            Assert.Null(Wait<GetRankingListByCityResponse>(back => ranking.GetCityRankingList(50, "10115", back)));
            Assert.Null(Wait<StatsVersusUser[]>(back => ranking.GetFriendStats(back)));
            Assert.Equal(0, Wait<int>(back => ranking.UpdateMinigameScore(90, "memory", back)));
        }
    }
}
