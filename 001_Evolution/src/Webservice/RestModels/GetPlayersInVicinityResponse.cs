/*
 * Reply with the caller's coordinates as floats and an array of RadarOpponent entries.
 */
using Evolution.Social;

namespace Evolution.Webservice.RestModels
{
    public class GetPlayersInVicinityResponse
    {
        public float MyLatitude;
        public float MyLongitude;
        public RadarOpponent[] Players;
    }
}
