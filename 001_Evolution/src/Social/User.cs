/*
 * Player record that Json.NET builds through the parameterless constructor; two users are equal
 * when their UserId matches, whatever their other fields hold.
 */
using System;
using Newtonsoft.Json;

namespace Evolution.Social
{
    [Serializable]
    public class User : IEquatable<User>
    {
        public string Name;
        public int UserId;
        public string InventoryJson;
        public int Rank;
        public bool HasPremiumAccount;
        public int Elo;

        [JsonConstructor]
        public User() { }

        public bool Equals(User other)
        {
            return UserId == other.UserId;
        }
    }
}
