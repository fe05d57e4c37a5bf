/*
 * Projects a latitude/longitude in degrees onto a pixel map with the Mercator projection. X grows
 * linearly with longitude across the given width. Y grows with the Mercator stretch of latitude
 * and is measured up from the map's bottom latitude.
 */
using UnityEngine;

namespace Evolution.Geo
{
    public class MercatorMapper : IGeoPointMapper
    {
        public Point ToPixels(float width, float height, float longLeft, float longRight, float latBottom, Location location)
        {
            float longDelta = longRight - longLeft;

            float latBottomRad = latBottom * Mathf.PI / 180.0f;

            float x = (float)(location.Longitude - longLeft) * (width / longDelta);

            float y = (float)location.Latitude * Mathf.PI / 180.0f;

            float scale = width / longDelta * 360.0f / (2.0f * Mathf.PI);

            // Subtracting the bottom latitude's projected value puts latBottom at y 0. Example:
            // width 360 over longitudes -180..180 gives 1 px per degree and a scale of about 57.3,
            // so latitude 0 with latBottom 0 yields y 0. Latitudes of exactly ±90 degrees make the
            // log argument zero or unbounded.
            float offsetY = (scale / 2.0f) * Mathf.Log((1.0f + Mathf.Sin(latBottomRad)) / (1.0f - Mathf.Sin(latBottomRad)));
            y = (scale / 2.0f) * Mathf.Log((1.0f + Mathf.Sin(y)) / (1.0f - Mathf.Sin(y))) - offsetY;

            return new Point(x, y);
        }
    }
    public class Point
    {
        public float X { get; set; }

        public float Y { get; set; }

        public Point(float x, float y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return string.Format("Point (X:{0}, Y:{1})", X, Y);
        }
    }
}
