/*
 * A tab exposing its index and a Clicked event carrying an int.
 */
using System;

namespace Evolution.UI
{
    public interface ITab
    {
        int Index { get; }
        event Action<int> Clicked;
    }
}
