namespace Evolution.UI.ViewControllers
{
    /// <summary>
    /// An action the UI runs by reference or by the name it is registered under in the ServiceContainer.
    /// </summary>
    public interface ICommand
    {
        void Invoke(object args = null);
    }
}
