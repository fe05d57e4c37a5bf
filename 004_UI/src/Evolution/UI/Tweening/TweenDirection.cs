/*
 * Which way a tween plays; Forward is another name for Forwards.
 */
namespace Evolution.UI.Tweening
{
    public enum TweenDirection
    {
        Forwards,
        Backwards,
        Toggle,

        Forward = Forwards
    }
}
