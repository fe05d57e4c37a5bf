/*
 * Shows at most one arrow UI object at a time, placed and rotated from a given position and
 * direction. Initialize subscribes to screen changes, and a change to the tutorial screen destroys
 * the arrow. CreateArrow does nothing while an arrow exists, so DestroyArrow must run before a new
 * one can appear.
 */
using Evolution;
using UnityEngine;

public class ArrowManager : MonoSingleton<ArrowManager>
{
	public GameObject ArrowPrefab;
	private GameObject _arrow;

	public float OffsetX = -30f;
	public float OffsetY;
	public GameObject Parent;

	public enum ArrowDirection
	{
		Right,
		Down
	}

	public void Initialize()
	{
		var screenManager = Singleton<ServiceContainer>.Instance.GetService<IScreenManager>();

		screenManager.Current.PropertyChanged += OnScreenChanged;
	}

	private void OnScreenChanged(UIScreen newScreen)
	{
		// Both checks return early, so only UIScreen.Tutorial reaches DestroyArrow and every other
		// screen leaves the arrow in place.
		if (newScreen == UIScreen.Options) return;

		if (newScreen != UIScreen.Tutorial) return;

		DestroyArrow();
	}

	public void CreateArrow(Vector2 position, ArrowDirection direction)
	{
		// Right keeps zero rotation, while Down turns the arrow -90 degrees about Z.
		var dirVector = new Vector3(0f, 0f, 0f);

		if (direction == ArrowDirection.Right)
			dirVector = new Vector3(0f, 0f, 0f);
		else if (direction == ArrowDirection.Down)
			dirVector = new Vector3(0f, 0f, -90f);

		if (_arrow == null)
		{
			_arrow = Instantiate(ArrowPrefab);
			_arrow.transform.rotation = Quaternion.Euler(dirVector);
			// With the default OffsetX of -30, a position of (100, 50) becomes (70, 50 + OffsetY).
			_arrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(position.x + OffsetX,
				position.y + OffsetY);
			// Passing false keeps the anchoredPosition set above relative to the new parent.
			_arrow.transform.SetParent(Parent.transform, false);
		}
	}

	public void DestroyArrow()
	{
		if (_arrow == null)
		{
			Debug.LogWarning("ArrowManager>DestroyArrow: Arrow already null. --> return");
			return;
		}

		Destroy(_arrow);
		// Clearing the reference lets the next CreateArrow instantiate a fresh arrow.
		_arrow = null;
	}
}
