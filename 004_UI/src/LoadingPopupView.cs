/*
 * A loading popup whose model is its loading text. Setting Model calls Execute on the loading icon
 * prefab and passes the text to an ActivityIndicatorViewController if the returned instance has
 * one. Show and Hide only toggle the GameObject. Kill raises Closed and destroys the object,
 * logging any exception instead of rethrowing it, and then calls onKilled.
 */
using UnityEngine;
using System;
using Evolution.Common;
using Evolution.Interfaces;
using Evolution.UI;
using Evolution.UI.Popup;

public class LoadingPopupView : MonoBehaviour,
	Evolution.UI.Popup.IPopup,
	IViewModel<string>
{
	private Action _closed;
	private string _loadingText;

    public InstantiatePrefab LoadingIconPrefab;

	public string Model
	{
	    get { return _loadingText; }
	    set
	    {
	        _loadingText = value;
	        // Every assignment to Model calls Execute again.
	        var instance = LoadingIconPrefab.Execute(true, true);

	        ActivityIndicatorViewController controller;
	        if (instance.TryGetComponent(out controller))
	        {
	            controller.Text = _loadingText;
	        }
	    }
    }

    // We use this event so user's can listen for close events
    // If you used Destroy directly you wouldn't be able to subscribe to `Closed`
    public event Action Closed
	{
		add { _closed += value; }
		remove { _closed -= value; }
	}

	public void Show ()
	{
		gameObject.SetActive (true);
	}

	public void Hide ()
	{
		gameObject.SetActive (false);
	}

	public void Kill (Action onKilled = null)
	{
		try
		{
			if (_closed != null)
				_closed ();

			if (gameObject != null) Destroy (gameObject);

		}
		catch (Exception ex)
		{
			Debug.Log ("Caught Exception: " + ex);
		}
		// onKilled runs outside the try, so it still fires after a Closed handler or Destroy has
		// thrown.
		if (onKilled != null)
		{
			Debug.Log ("Firing onkilled");
			onKilled ();
		}
	}

	public void SetParent (Transform parent)
	{
		transform.SetParent (parent, false);
	}

	Transform Evolution.UI.Popup.IPopup.transform
	{
		get { return this.transform; }
	}
}
