/*
 * Scopes a ranking can cover: world, state or city.
 */
namespace Evolution.Ranking
{
    public enum RankingType
    {
        World,
        State,
        City
    }
}
