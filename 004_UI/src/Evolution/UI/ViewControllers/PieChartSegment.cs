/*
 * Plain serializable data holder pairing a fill fraction with a color; the pie chart controller
 * reads both to size and tint one segment.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Evolution.UI.ViewControllers
{
    [Serializable]
    public class PieChartSegment : IPieChartSegment
    {
        public PieChartSegment(float percent, Color color)
        {
            Percent = percent;
            Color = color;
        }

        public Color Color { get; set; }
        public float Percent { get; set; }
    }
}
