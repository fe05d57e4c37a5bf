namespace KamisadoCore.Services
{
    /// <summary>
    /// Registered as a service; nothing in the game asks it for anything yet.
    /// </summary>
    public interface IMoveInfoFactory
    {
    }
}
