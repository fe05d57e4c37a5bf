/*
 * Contract for objects that respond to a click through OnClick.
 */
namespace Evolution.Interfaces
{
    public interface IClickable
    {
        void OnClick();
    }
}
