/*
 * Request and reply models for the regional, country and world map-stats calls. The request
 * extends the regional stats query with a user ID. The reply nests city and player rankings
 * alongside two dictionaries read through DictionaryOrEmptyArrayConverter. Each reply class offers
 * a parameterless constructor that Json.NET uses before filling the public fields.
 */
using System;
using System.Collections.Generic;
using Evolution.Social;
using Evolution.Webservice.CustomConverters;
using Newtonsoft.Json;

namespace Evolution.Ranking.RestModel
{
    public class GetRegionalMapStatsRequest : GetRegionalStatsRequest
    {
        /// <summary>
        /// Adds the user ID to the inherited Amount and FederalState; like them, it is set only
        /// through the constructor.
        /// </summary>
        public int UserId { get; private set; }

        public GetRegionalMapStatsRequest(int amount, string federalState, int userId) : base(amount, federalState)
        {
            UserId = userId;
        }

        /// <summary>
        /// For example, user 7 with state "North" and amount 5 gives "UserId: 7 FederalState :
        /// North Amount: 5".
        /// </summary>
        public override string ToString()
        {
            return string.Format("UserId: {0} FederalState : {1} Amount: {2}", UserId, FederalState, Amount);
        }
    }

    [Serializable]
    public class GetRegionalMapStatsResponse
    {
        /// <summary>
        /// Holds the TopCities list together with a separate MyCity entry.
        /// </summary>
        public BestCitiesResponse BestCities;
        public BestPlayerStatsReponse BestPlayers;

        [JsonConverter(typeof(DictionaryOrEmptyArrayConverter<string, DistrictMostMatchesInfo>))]
        public Dictionary<string, DistrictMostMatchesInfo> MostMatches;

        /// <summary>
        /// Maps each category number to a list of DistrictCategoryInfo entries, each carrying its
        /// own location and coordinates.
        /// </summary>
        [JsonConverter(typeof(DictionaryOrEmptyArrayConverter<int, List<DistrictCategoryInfo>>))]
        public Dictionary<int, List<DistrictCategoryInfo>> CategoryStats;

        [JsonConstructor]
        public GetRegionalMapStatsResponse()
        {
        }
    }

    [Serializable]
    public class BestCitiesResponse
    {
        public List<BestCityStatsInfo> TopCities;
        public BestCityStatsInfo MyCity;

        [JsonConstructor]
        public BestCitiesResponse()
        {
        }
    }

    [System.Serializable]
    public class BestCityStatsInfo
    {
        public string City;
        public int Elo;
        public int Won;
        public int Lost;
        public int Drawn;
        public int Total;
        public int Rank;
        public double Latitude;
        public double Longitude;

        [JsonConstructor]
        public BestCityStatsInfo()
        {
        }
    }

    [System.Serializable]
    public class BestPlayerStatsReponse
    {
        public List<BestPlayerStatsInfo> BestPlayers;
        public BestPlayerStatsInfo MyInfo;

        [JsonConstructor]
        public BestPlayerStatsReponse()
        {
        }
    }

    /// <summary>
    /// Inherits from User; the Name and Elo used in ToString come from that class.
    /// </summary>
    [Serializable]
    public class BestPlayerStatsInfo : User
    {
        public double Latitude;
        public double Longitude;
        public string District;

        [JsonConstructor]
        public BestPlayerStatsInfo()
        {
        }

        /// <summary>
        /// For example, Name "P1", Elo 1200, Latitude 50 and Longitude 8 give "P1 - 1200 - 50 - 8".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} - {1} - {2} - {3}", Name, Elo, Latitude, Longitude);
        }
    }

    [System.Serializable]
    public class DistrictMostMatchesInfo
    {
        public int Total;
        public int Won;
        public int Lost;
        public int Drawn;
        public double Latitude;
        public double Longitude;

        [JsonConstructor]
        public DistrictMostMatchesInfo()
        {
        }
    }

    /// <summary>
    /// The only class here without an explicit JsonConstructor, so Json.NET uses its implicit
    /// parameterless constructor.
    /// </summary>
    [System.Serializable]
    public class DistrictCategoryInfo
    {
        public int MaxCorrect;
        public int TotalCorrect;
        public string Location;
        public double Longitude;
        public double Latitude;
    }
}
