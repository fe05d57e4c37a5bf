namespace Evolution.UI.ViewControllers.Ranking
{
    public enum RankingType
    {
        World,
        State,
        City
    }
}
