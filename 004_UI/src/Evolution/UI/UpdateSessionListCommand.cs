/*
 * Refreshes the session list when invoked. It looks up the session manager and localization each
 * time, shows a loading popup, and closes that popup from the refresh callback whatever result is
 * passed back; args is ignored.
 */
using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using Evolution.Common;
using Evolution.Multiplayer;
using Evolution.UI.Popup;
using Evolution.UI.ViewControllers;

namespace Evolution.UI
{
    public class UpdateSessionListCommand<T> : ICommand where T : IStateConverter
    {
        private ILocalization _localization;
        private IGameSessionManager<T> _sessionManager;

        public void Invoke(object args = null)
        {
            //This fixes a weird AOT issue
// ReSharper disable once UnusedVariable
            var supress = typeof (IStateConverter);
            // Services are resolved per invocation, so the command uses whatever the locator holds
            // at that moment.
            _sessionManager = ServiceLocator.Instance.GetService<IGameSessionManager<T>>();
            _localization = ServiceLocator.Instance.GetService<ILocalization>();

            var loadingPopup = PopupFactory.Instance.CreateLoadingPopup(_localization.GetText("Synchronizing"));
            PopupRequest.Send(PopupPriority.Normal,loadingPopup);
            _sessionManager.DoRefresh(b => loadingPopup.Kill(null));
        }
    }
}
