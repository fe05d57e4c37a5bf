/*
 * Singleton component that returns the sprite of the first Colors entry whose Color matches the
 * given one.
 */
using System.Collections.Generic;
using System.Linq;
using KamisadoCore.Model;
using UnityEngine;

public class ColorLib : MonoSingleton<ColorLib>
{
	public List<ColorInfo> Colors;

	public Sprite GetSprite(KamisadoCore.Model.Color color)
	{
		return Colors.FirstOrDefault(x => x.Color == color).Sprite;
	}
}
