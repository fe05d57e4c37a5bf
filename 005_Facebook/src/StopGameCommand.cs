/*
 * Stops the board's game when invoked or when Escape is pressed, at most once per enable of the
 * component.
 */
using UnityEngine;

public class StopGameCommand : MonoBehaviour
{
	private bool _canInvoke;

	public StopGameCommand()
	{
	}

	public void ViewDidAppear()
	{
		Debug.Log("ViewDidAppear");
	}

	public void OnEnable()
	{
		_canInvoke = true;
	}

	public void Invoke()
	{
		if (MonoSingleton<BoardViewController>.Instance != null && _canInvoke)
		{
			_canInvoke = false;
			MonoSingleton<BoardViewController>.Instance.StopGame();
		}
	}

	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Invoke();
		}
	}
}
