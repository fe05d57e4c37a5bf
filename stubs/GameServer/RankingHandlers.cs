// Stand-in for the game's web-service server: ranks, statistics, minigame scores and players nearby, all computed from the store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        static int Take(int count)
        {
            return count > 0 ? count : int.MaxValue;
        }

        static bool Same(string a, string b)
        {
            return string.Equals(a ?? "", b ?? "", IgnoreCase);
        }

        /// <summary>State or city of the zipcode asked for: from the place directory, else from a user with that zipcode, else the caller's.</summary>
        string Region(Call c, bool city)
        {
            var zipcode = Str(c.Json, "Zipcode");
            Place place;
            if (zipcode != null && Store.Places.TryGetValue(zipcode, out place))
                return city ? place.City : place.State;
            var user = string.IsNullOrEmpty(zipcode) ? c.User : Store.Users.FirstOrDefault(u => Same(u.Zipcode, zipcode)) ?? c.User;
            return city ? user.City : user.State;
        }

        List<UserRecord> RegionPool(string region, bool city)
        {
            return Store.Users.Where(u => Same(city ? u.City : u.State, region)).ToList();
        }

        Reply GetWorldRank(Call c)
        {
            return Ok(new { MaxRank = Store.Users.Count, MyRank = Store.Rank(Store.Users, c.User) });
        }

        Reply GetStateRank(Call c)
        {
            var state = Region(c, false);
            var pool = RegionPool(state, false);
            return Ok(new { MaxRank = pool.Count, MyRank = Store.Rank(pool, c.User), FederalState = state });
        }

        Reply GetDistrictRank(Call c)
        {
            var city = Region(c, true);
            var pool = RegionPool(city, true);
            return Ok(new { MaxRank = pool.Count, MyRank = Store.Rank(pool, c.User), City = city });
        }

        object[] RankList(List<UserRecord> pool, int count)
        {
            return Store.Ordered(pool).Take(Take(count)).Select(u => RankedJson(u, Store.Rank(pool, u))).ToArray();
        }

        Reply GetWorldRankingList(Call c)
        {
            return Ok(RankList(Store.Users, Int(c.Json, "Count")));
        }

        Reply GetStateRankingList(Call c)
        {
            var state = Region(c, false);
            var pool = RegionPool(state, false);
            return Ok(new { Users = RankList(pool, Int(c.Json, "Count")), MyRank = Store.Rank(pool, c.User), MaxRank = pool.Count, FederalState = state });
        }

        Reply GetCityRankingList(Call c)
        {
            var city = Region(c, true);
            var pool = RegionPool(city, true);
            return Ok(new { Users = RankList(pool, Int(c.Json, "Count")), MyRank = Store.Rank(pool, c.User), MaxRank = pool.Count, City = city });
        }

        Reply UpdateScore(Call c)
        {
            var game = Str(c.Json, "Game");
            if (string.IsNullOrEmpty(game))
                return Fail(1, "InvalidRequest");
            int best;
            c.User.Scores[game] = c.User.Scores.TryGetValue(game, out best) ? Math.Max(best, Int(c.Json, "Score")) : Int(c.Json, "Score");
            var scores = Store.Users.Where(u => u.Scores.ContainsKey(game)).Select(u => u.Scores[game]).ToList();
            return Ok(new { MaxRank = scores.Count, MyRank = 1 + scores.Count(s => s > c.User.Scores[game]) });
        }

        Reply GetMiniGameHighscores(Call c)
        {
            var game = Str(c.Json, "Game") ?? "";
            var players = Store.Users.Where(u => u.Scores.ContainsKey(game)).OrderByDescending(u => u.Scores[game]).ThenBy(u => u.Id).ToList();
            return Ok(players.Select(u => new { Game = game, Score = u.Scores[game], Name = u.Name, InventoryJson = (string)null,
                Rank = 1 + players.Count(p => p.Scores[game] > u.Scores[game]) }).ToArray());
        }

        Reply GetUserScores(Call c)
        {
            return Ok(new { Scores = c.User.Scores.Select(s => new { Game = s.Key, Score = s.Value }).ToArray() });
        }

        /// <summary>Head-to-head record of the caller against every user they finished a match with.</summary>
        Reply GetPvpStats(Call c)
        {
            var me = c.User.Id;
            var opponents = Store.Games.Where(g => g.Status == GameRecord.Ended && g.Has(me)).Select(g => g.Other(me)).Distinct().Select(Store.User);
            return Ok(opponents.Select(u =>
            {
                var record = Store.Record(me, u.Id);
                return RankedJson(u, Store.Rank(Store.Users, u), new { Won = record[0], Lost = record[1], Drawn = record[2] });
            }).ToArray());
        }

        Reply GetRegionalStats(Call c)
        {
            var pool = RegionPool(Str(c.Json, "FederalState") ?? c.User.State, false);
            var count = Take(Int(c.Json, "Amount"));
            var records = pool.ToDictionary(u => u, u => Store.Record(u.Id));
            Func<int, Dictionary<string, int>> most = i => records.Where(r => r.Value[i] > 0).OrderByDescending(r => r.Value[i]).ThenBy(r => r.Key.Name)
                .Take(count).ToDictionary(r => r.Key.Name, r => r.Value[i]);
            return Ok(new
            {
                MostWon = most(0), MostLost = most(1), MostDrawn = most(2), MostMatches = most(3),
                TopPlayers = Store.Ordered(pool).Take(count).Select((u, i) => new { u, i }).ToDictionary(x => (x.i + 1).ToString(), x => RankedJson(x.u, Store.Rank(pool, x.u))),
                TopDistricts = pool.GroupBy(u => u.City ?? "").Select(g => new { g.Key, Total = g.Sum(u => records[u][3]) }).Where(d => d.Total > 0)
                    .OrderByDescending(d => d.Total).Take(count).ToDictionary(d => d.Key, d => d.Total),
                CategoryStats = new JObject()
            });
        }

        /// <summary>Regions of the pool ranked by their players' average Elo, the best players, and the regions with most matches.</summary>
        object MapStats(List<UserRecord> pool, Func<UserRecord, string> region, int amount, UserRecord me)
        {
            var count = Take(amount);
            var records = pool.ToDictionary(u => u.Id, u => Store.Record(u.Id));
            var regions = pool.GroupBy(u => region(u) ?? "").Select(g => new
            {
                City = g.Key, Elo = (int)Math.Round(g.Average(u => u.Elo)), Won = g.Sum(u => records[u.Id][0]), Lost = g.Sum(u => records[u.Id][1]),
                Drawn = g.Sum(u => records[u.Id][2]), Total = g.Sum(u => records[u.Id][3]), Latitude = g.Average(u => u.Latitude), Longitude = g.Average(u => u.Longitude)
            }).OrderByDescending(r => r.Elo).ThenByDescending(r => r.Won).ThenBy(r => r.City).ToList();
            Func<int, object> city = i => new { regions[i].City, regions[i].Elo, regions[i].Won, regions[i].Lost, regions[i].Drawn, regions[i].Total, Rank = i + 1,
                regions[i].Latitude, regions[i].Longitude };
            Func<UserRecord, object> player = u => RankedJson(u, Store.Rank(pool, u), new { Latitude = u.Latitude, Longitude = u.Longitude, District = u.City });
            var mine = regions.FindIndex(r => Same(r.City, region(me)));
            return new
            {
                BestCities = new { TopCities = Enumerable.Range(0, Math.Min(count, regions.Count)).Select(city).ToArray(), MyCity = mine >= 0 ? city(mine) : null },
                BestPlayers = new { BestPlayers = Store.Ordered(pool).Take(count).Select(player).ToArray(), MyInfo = player(me) },
                MostMatches = regions.Where(r => r.Total > 0).OrderByDescending(r => r.Total).Take(count)
                    .ToDictionary(r => r.City, r => new { r.Total, r.Won, r.Lost, r.Drawn, r.Latitude, r.Longitude }),
                CategoryStats = new JObject()
            };
        }

        Reply GetRegionalMapStats(Call c)
        {
            var pool = RegionPool(Str(c.Json, "FederalState") ?? c.User.State, false);
            return Ok(MapStats(pool, u => u.City, Int(c.Json, "Amount"), c.User));
        }

        Reply GetCountryMapStats(Call c)
        {
            var country = Str(c.Json, "Country") ?? c.User.Country;
            var byState = Bool(c.Json, "IsGroup");
            return Ok(MapStats(Store.Users.Where(u => Same(u.Country, country)).ToList(), u => byState ? u.State : u.City, 0, c.User));
        }

        Reply GetWorldMapStats(Call c)
        {
            return Ok(MapStats(Store.Users, u => u.Country, 0, c.User));
        }

        static double Km(double lat1, double lon1, double lat2, double lon2)
        {
            var r = Math.PI / 180;
            var a = Math.Pow(Math.Sin((lat2 - lat1) * r / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin((lon2 - lon1) * r / 2), 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(a));
        }

        /// <summary>Players whose zipcode is in the place directory, within Radius km of the zipcode asked for, nearest first.</summary>
        Reply GetUsersInRadius(Call c)
        {
            Place here;
            if (!Store.Places.TryGetValue(Str(c.Json, "Zipcode") ?? c.User.Zipcode ?? "", out here))
                return Fail(110, "InvalidZipcode");
            double radius;
            double.TryParse(Str(c.Json, "Radius"), NumberStyles.Float, CultureInfo.InvariantCulture, out radius);
            var players = Store.Users.Where(u => u != c.User && u.Zipcode != null && Store.Places.ContainsKey(u.Zipcode))
                .Select(u => new { u, Distance = Km(here.Latitude, here.Longitude, u.Latitude, u.Longitude) })
                .Where(p => p.Distance <= radius).OrderBy(p => p.Distance).Take(Take(Int(c.Json, "MaxPlayers")))
                .Select(p => RankedJson(p.u, Store.Rank(Store.Users, p.u),
                    new { Distance = (float)p.Distance, LoginTime = p.u.LastLogin, Latitude = (float)p.u.Latitude, Longitude = (float)p.u.Longitude, Location = p.u.City }));
            return Ok(new { MyLatitude = (float)here.Latitude, MyLongitude = (float)here.Longitude, Players = players.ToArray() });
        }
    }
}
