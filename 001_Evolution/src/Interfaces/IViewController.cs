/*
 * Hooks a view controller receives when its view appears or disappears.
 */
namespace Evolution.Interfaces
{
    public interface IViewController
    {
        void OnViewDidAppear();
        void OnViewDidDisappear();
    }
}
