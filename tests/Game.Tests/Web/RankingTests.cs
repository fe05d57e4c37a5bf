using System.Linq;
using Evolution.Ranking;
using Evolution.Social;
using Evolution.Webservice;
using Evolution.Webservice.RestModels;
using GameServer;
using Xunit;

namespace Game.Tests.Web
{
    public class RankingTests : WebTest
    {
        [Fact]
        public void Ranking_WorldStateCityAndPvpStats()
        {
            Server.Store.AddPlace("80331", "Munich", "Bavaria", "DE", 48.14, 11.58);
            Server.Store.AddPlace("90402", "Nuremberg", "Bavaria", "DE", 49.45, 11.08);
            Server.Store.AddPlace("10115", "Berlin", "Berlin", "DE", 52.53, 13.38);
            Registered(NewClient(), "carol", "10115");
            Registered(NewClient(), "bob", "90402");
            Registered(Player, "alice", "80331");
            Server.Store.ByName("carol").Elo = 1200;
            Server.Store.ByName("bob").Elo = 1100;
            var game = Server.Store.NewGame(Player.Manager.UserId, Server.Store.ByName("bob").Id, GameRecord.Ended, 0);
            game.WinnerId = game.OpponentId;
            var ranking = WebserviceLocator.Instance.GetService<IRankingService>();

            var world = Wait<GetUserRankResponse>(back => ranking.GetWorldRank(back));
            Assert.Equal(new[] { 3, 3 }, new[] { world.MyRank, world.MaxRank });
            var state = Wait<GetStateRankResponse>(back => ranking.GetStateRank("80331", back));
            Assert.Equal(new object[] { 2, 2, "Bavaria" }, new object[] { state.MyRank, state.MaxRank, state.FederalState });
            var city = Wait<GetDistrictRankResponse>(back => ranking.GetDistrictRank("80331", back));
            Assert.Equal(new object[] { 1, 1, "Munich" }, new object[] { city.MyRank, city.MaxRank, city.City });

            var worldList = Wait<UserRankElement[]>(back => ranking.GetWorldRankingList(2, back));
            Assert.Equal(new[] { "carol:1", "bob:2" }, worldList.Select(u => u.Name + ":" + u.Rank));
            var stateList = Wait<GetRankingStateListResponse>(back => ranking.GetStateRankingList(50, "80331", back));
            Assert.Equal(new[] { "bob", "alice" }, stateList.Users.Select(u => u.Name));
            var cityList = Wait<GetRankingListByCityResponse>(back => ranking.GetCityRankingList(50, "80331", back));
            Assert.Equal(new object[] { "Munich", "alice" }, new object[] { cityList.City, cityList.Users.Single().Name });

            var pvp = Wait<StatsVersusUser[]>(back => ranking.GetFriendStats(back)).Single();
            Assert.Equal(new object[] { "bob", 0, 1, 0 }, new object[] { pvp.Name, pvp.Won, pvp.Lost, pvp.Drawn });
        }

        [Fact]
        public void RankingErrors_ReachTheCallerAsNull()
        {
            Registered(Player, "alice");
            Server.Store.Sessions.Clear();
            var ranking = Player.Ranking;

            Assert.Null(Wait<GetUserRankResponse>(back => ranking.GetWorldRank(back)));
            Assert.Null(Wait<GetStateRankResponse>(back => ranking.GetStateRank("10115", back)));
            Assert.Null(Wait<GetDistrictRankResponse>(back => ranking.GetDistrictRank("10115", back)));
            Assert.Null(Wait<UserRankElement[]>(back => ranking.GetWorldRankingList(50, back)));
            Assert.Null(Wait<GetRankingStateListResponse>(back => ranking.GetStateRankingList(50, "10115", back)));
            Assert.Null(Wait<GetRankingListByCityResponse>(back => ranking.GetCityRankingList(50, "10115", back)));
            Assert.Null(Wait<StatsVersusUser[]>(back => ranking.GetFriendStats(back)));
        }
    }
}
