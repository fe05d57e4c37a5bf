/*
 * Command that erases every PlayerPrefs key and value; args is ignored.
 */
using Evolution.UI.ViewControllers;
using UnityEngine;

public class DeletePlayerPrefsCommand : ICommand
{
	public void Invoke(object args = null)
	{
		PlayerPrefs.DeleteAll();
	}
}
