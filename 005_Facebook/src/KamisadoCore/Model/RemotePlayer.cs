namespace KamisadoCore.Model
{
    /// <summary>
    /// The opponent of an online game; their moves are not made on this device.
    /// </summary>
    internal sealed class RemotePlayer : PlayerBase
    {
    }
}
