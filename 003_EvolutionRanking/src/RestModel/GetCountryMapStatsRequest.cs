/*
 * Request body for the country map-stats call. It carries the user ID, a country and an IsGroup
 * flag, and ToString lists all three on one line.
 */
using System;
using Newtonsoft.Json;

namespace Evolution.Ranking.RestModel
{
    [System.Serializable]
    public class GetCountryMapStatsRequest
    {
        public int UserId;
        public string Country;
        public bool IsGroup;

        [JsonConstructor]
        public GetCountryMapStatsRequest(string country, bool isGroup, int userId)
        {
            Country = country;
            IsGroup = isGroup;
            UserId = userId;
        }

        public override string ToString()
        {
            return String.Format("UserId: {0}, Country: {1}, IsGroup: {2}", UserId, Country, IsGroup);
        }
    }
}
