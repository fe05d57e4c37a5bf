/*
 * Listens for the webservice connection's ConnectionLost event and answers it with a critical
 * Yes/No popup. The handler is subscribed in Awake and removed in OnDestroy, so it lives exactly
 * as long as this component. Yes runs the optional AutoLoginCommand, and No returns to the main
 * menu. The _popup field stops a second loss from stacking another dialog until the user answers.
 */
using Evolution.UI;
using Evolution.UI.Popup;
using Evolution.Webservice;
using UnityEngine;

public class ConnectionObserver : MonoBehaviour
{
	private IWebserviceManager _webserviceManager;
	private Evolution.ILocalization _localization;

	public MonoCommand AutoLoginCommand;
	private IPopup _popup;

	public ConnectionObserver()
	{
	}

	private void Awake()
	{

		_webserviceManager = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<IWebserviceManager>();
		_webserviceManager.Connection.ConnectionLost += OnConnectionLost;

		_localization = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<Evolution.ILocalization>();
	}

	private void OnConnectionLost()
	{
		// Queued popups are cleared before the pending-dialog check, so every loss event clears
		// them.
		MonoSingleton<PopupManager>.Instance.Clear();

		if (_popup != null)
		{
			return;
		}

		var popupElements = new System.Collections.Generic.Dictionary<PopupElements, string>
		{
			{PopupElements.Header, _localization.GetText("ConnectionLostTitle")},
			{PopupElements.Description, _localization.GetText("ConnectionLostDesc")},
			{PopupElements.OkButton, _localization.GetText("Yes")},
			{PopupElements.CancelButton, _localization.GetText("No")},
		};

		_popup = MonoSingleton<PopupFactory>.Instance.Create(popupElements, PopupElements.Header |
																				 PopupElements.Description |
																				 PopupElements.OkButton |
																				 PopupElements.CancelButton, OnPopupResponse);
		PopupRequest.Send(PopupPriority.Critical, _popup, false);
	}

	private void OnPopupResponse(PopupElements response)
	{
		// Reset first so that a later connection loss can raise a fresh dialog.
		_popup = null;

		// Any response other than OkButton, such as CancelButton, takes the main-menu path.
		if (response == PopupElements.OkButton)
		{
			if (AutoLoginCommand != null)
			{
				AutoLoginCommand.Invoke();
			}
		}
		else
		{
			Evolution.Common.ServiceLocator<Evolution.ServiceContainer>.Instance.GetService<IScreenManager>()
				.ChangeScreen(UIScreen.MainMenu, true, Transition.FadeIn, Transition.FadeIn, TransitionOrder.NewOnTop);
		}
	}

	private void OnDestroy()
	{
		_webserviceManager.Connection.ConnectionLost -= OnConnectionLost;
	}
}
