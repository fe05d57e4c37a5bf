/*
 * Converts a geographic Location into pixel coordinates within a bounded map area.
 */
using UnityEngine;

namespace Evolution.Geo
{
    public interface IGeoPointMapper
    {
        Point ToPixels(float width, float height, float longLeft, float longRight, float latBottom, Location location);
    }
}
