/*
 * Logs the user out of the webservice, then switches to the main menu screen with fade-in
 * transitions and the new screen on top.
 */
using Evolution.UI;
using Evolution.UI.ViewControllers;
using Evolution.Webservice.Interfaces;
using WebServiceLocator = Evolution.Common.ServiceLocator<Evolution.Webservice.WebserviceLocator>;
using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;

public class LogoutCommand : ICommand
{
	public LogoutCommand()
	{
		
	}

	public void Invoke(object args = null)
	{
		WebServiceLocator.Instance.GetService<IUserAuthorization>().Logout();
		ServiceLocator.Instance.GetService<IScreenManager>().ChangeScreen(UIScreen.MainMenu, true, Transition.FadeIn, Transition.FadeIn, TransitionOrder.NewOnTop);
	}
}
