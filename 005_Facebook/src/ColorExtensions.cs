/*
 * Converts between hex strings and Unity colours and maps each game Color value to a fixed Unity
 * colour. The static constructor fills ColorMapper through hexToRgb before the class is first
 * used, and the UnityColor extension reads from that table.
 */
using System;
using System.Collections.Generic;
using Color = KamisadoCore.Model.Color;
using UnityColor32 = UnityEngine.Color32;
using UnityColor = UnityEngine.Color;


public static class ColorExtensions
{
	public static Dictionary<KamisadoCore.Model.Color, UnityColor> ColorMapper;

	static ColorExtensions()
	{
		ColorMapper = new Dictionary<Color, UnityColor>();

		ColorMapper.Add(Color.blue, hexToRgb("006BAC"));
		ColorMapper.Add(Color.brown, hexToRgb("572600"));
		ColorMapper.Add(Color.green, hexToRgb("009057"));
		ColorMapper.Add(Color.orange, hexToRgb("D67421"));
		ColorMapper.Add(Color.pink, hexToRgb("D2709D"));
		ColorMapper.Add(Color.red, hexToRgb("D13238"));
		ColorMapper.Add(Color.violet, hexToRgb("6E3686"));
		ColorMapper.Add(Color.yellow, hexToRgb("E3C301"));
	}

	/// <summary>
	/// Alpha is dropped, and the result is six uppercase hex digits.
	/// </summary>
	public static string colorToHex(UnityColor32 color)
	{
		return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
	}

	/// <summary>
	/// Removes every "0x" and "#" and reads three hex byte pairs, plus an alpha pair only when
	/// eight digits remain, so "#FF800080" gives RGBA 255, 128, 0, 128. Alpha is 255 otherwise, and
	/// fewer than six digits makes Substring throw. The Color32 is converted implicitly to a 0..1
	/// Color.
	/// </summary>
	public static UnityColor hexToRgb(string hex)
	{
		hex = hex.Replace("0x", string.Empty);
		hex = hex.Replace("#", string.Empty);

		byte alpha = 255;

		byte red = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
		byte green = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
		byte blue = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

		if (hex.Length == 8)
		{
			alpha = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
		}

		return new UnityColor32(red, green, blue, alpha);
	}

	/// <summary>
	/// Throws KeyNotFoundException for a Color that has no ColorMapper entry.
	/// </summary>
	public static UnityColor UnityColor(this Color color)
	{
		return ColorMapper[color];
	}
}
