/*
 * Holds a latitude/longitude pair, which the Mercator mapper reads as degrees; Serializable lets
 * its public fields be serialized.
 */
using System;
using UnityEngine;

namespace Evolution.Geo
{
    [Serializable]
    public class Location
    {
        public double Latitude;
        public double Longitude;
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }
}
