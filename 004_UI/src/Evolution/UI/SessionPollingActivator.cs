using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using Evolution.Common;
using Evolution.EVODebug;
using Evolution.Multiplayer;
using Evolution.UI.Popup;
using Evolution.Webservice;
using UnityEngine;

namespace Evolution.UI
{
    public class SessionPollingActivator<T> where T : IStateConverter
    {
        private bool _connectionLost;
        private bool _isSynchronizing;
        private ILocalization _localization;
        private IGameSessionManager<T> _sessionManager;
        private IWebserviceManager _webserviceManager;

        public SessionPollingActivator()
        {
            _sessionManager = ServiceLocator.Instance.GetService<IGameSessionManager<T>>();
            _localization = ServiceLocator.Instance.GetService<ILocalization>();
            _webserviceManager = ServiceLocator.Instance.GetService<IWebserviceManager>();

            _webserviceManager.Connection.ConnectionLost += OnConnectionLost;
            if (_sessionManager == null)
            {
                IHDebug.Logger.Error("Unable to get the session manager. Did you forget to initialize it?");
            }
            DoSynchronize();
        }

        private void OnConnectionLost()
        {
            _connectionLost = true;
        }

        private void DoSynchronize()
        {
            if (_isSynchronizing)
                return;

            var loadingPopup = PopupFactory.Instance.CreateLoadingPopup(_localization.GetText("Synchronizing"));
            PopupRequest.Send(PopupPriority.Normal, loadingPopup);
            _isSynchronizing = true;
            _sessionManager.Synchronize(
                x =>
                {
                    loadingPopup.Kill(null);
                    _isSynchronizing = false;
                    Debug.Log("Synchronized: " + x);
                });
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if(hasFocus && !_connectionLost)
            {
                DoSynchronize();
                ResetNotificationBadge();
            }
        }

        private void ResetNotificationBadge()
        {
        }

        private void OnDestroy()
        {
            _webserviceManager.Connection.ConnectionLost -= OnConnectionLost;

        }
    }
}
