/*
 * Quits the application when Escape, the Android back button, is pressed.
 */
using UnityEngine;

public class QuitOnBackButton : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) Application.Quit();
	}
}
