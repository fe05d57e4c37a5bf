/*
 * One slice of a pie chart: its colour and its percentage.
 */
using UnityEngine;

namespace Evolution.UI.ViewControllers
{
    public interface IPieChartSegment
    {
        Color Color { get; set; }
        float Percent { get; set; }
    }
}
