/*
 * Converts a world position into a canvas position measured from the canvas centre, using the
 * camera's viewport coordinates.
 */
using UnityEngine;
using UnityEngine.UI;

public static class CanvasExtensions
{
	public static Vector2 WorldToCanvas(this Canvas canvas, Vector3 world_position, Camera camera = null)
	{
		if (camera == null)
		{
			camera = Camera.main;
		}

		var viewport_position = camera.WorldToViewportPoint(world_position);
		var canvas_rect = canvas.GetComponent<RectTransform>();

		// Viewport values from 0 to 1 are scaled by the canvas size and then shifted by half of
		// it, so an 800x600 canvas maps viewport (1, 0) to (400, -300).
		return new Vector2((viewport_position.x * canvas_rect.sizeDelta.x) - (canvas_rect.sizeDelta.x * 0.5f),
			(viewport_position.y * canvas_rect.sizeDelta.y) - (canvas_rect.sizeDelta.y * 0.5f));
	}

}
