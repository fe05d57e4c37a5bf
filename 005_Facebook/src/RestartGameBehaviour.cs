/*
 * Click handler that restarts the BoardViewController found on the object tagged "GameController".
 */
using UnityEngine;

public class RestartGameBehaviour : MonoBehaviour
{
	public void OnClick()
	{
		GameObject.FindGameObjectWithTag("GameController").GetComponent<BoardViewController>().Restart();
	}
}
