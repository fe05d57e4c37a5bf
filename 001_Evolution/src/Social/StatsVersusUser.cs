/*
 * Extends a User with win, loss and draw counts against that user. FromUser copies Name,
 * InventoryJson, Elo, UserId, HasPremiumAccount and Rank into a new instance with every count at
 * zero. ToString shows the name and the three counts.
 */
namespace Evolution.Social
{
    public class StatsVersusUser : User
    {
        public int Won { get; set; } = 0;
        public int Lost { get; set; } = 0;
        public int Drawn { get; set; } = 0;

        public static StatsVersusUser FromUser(User user)
        {
            return new StatsVersusUser
            {
                Won = 0,
                Lost = 0,
                Drawn = 0,

                //Copy user properties
                Name = user.Name,
                InventoryJson = user.InventoryJson,
                Elo = user.Elo,
                UserId = user.UserId,
                HasPremiumAccount = user.HasPremiumAccount,
                Rank = user.Rank
            };
        }

        public override string ToString()
        {
            return string.Format("Name: {0} Won: {1} Lost: {2} Drawn: {3}", this.Name, this.Won, this.Lost, this.Drawn);
        }
    }
}
