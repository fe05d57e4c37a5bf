namespace KamisadoCore.Model
{
    /// <summary>
    /// White is the neutral default; the other eight are the colours of the fields and towers.
    /// </summary>
    public enum Color
    {
        White,
        orange,
        blue,
        violet,
        pink,
        yellow,
        red,
        green,
        brown
    }
}
