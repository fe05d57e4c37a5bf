/*
 * A MonoBehaviour whose constructor and Start method are both empty.
 */
using UnityEngine;

public class BlockScreenRotation : MonoBehaviour
{

	public BlockScreenRotation()
	{
	}

	private void Start()
	{
	}
}
