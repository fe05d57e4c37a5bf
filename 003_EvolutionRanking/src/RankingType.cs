using Evolution.Web;

namespace Evolution.Ranking
{
    public enum RankingType
    {
        World,
        State,
        City
    }

    public static class WSCode
    {
        public const StatusCode FLAG_ERROR_NONE = StatusCode.OK;
    }
}
