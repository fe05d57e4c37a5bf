/*
 * Component that opens its inspector-set Url through Application.OpenURL when invoked.
 */
using UnityEngine;

public class OpenLinkCommand : MonoBehaviour
{
	public string Url;

	public void Invoke()
	{
		Application.OpenURL(Url);
	}
}
