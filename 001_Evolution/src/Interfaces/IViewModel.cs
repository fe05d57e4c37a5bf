/*
 * Exposes the model object that a view model wraps, read-only.
 */
namespace Evolution.Interfaces
{
    public interface IViewModel<T>
    {
        T Model { get; }
    }
}
