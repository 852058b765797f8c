using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace DrawingHelper
{
	/// <summary>
	/// Sizes, positions, colours and borders of captions and drawings, from their attribute text.
	/// A value is in pixels, or with "%" a percent of the screen (or area) given.
	/// </summary>
	public static class DrawingAccessories
	{
		public static void GetPlaneSize(string width, string height, float screenWidth, float screenHeight, out float planeWidth, out float planeHeight)
		{
			planeWidth = GetLength(width, screenWidth, screenWidth);
			planeHeight = GetLength(height, screenHeight, screenHeight);
		}

		/// <summary>
		/// A percent counts from the centre of the screen (0% is the centre, -50% the left or bottom
		/// edge); pixels count from the left or bottom edge. An empty value is the centre.
		/// </summary>
		public static void GetXYPosition(string x, string y, float screenWidth, float screenHeight, out float posX, out float posY)
		{
			posX = GetPosition(x, screenWidth);
			posY = GetPosition(y, screenHeight);
		}

		public static Color GetColor(string color)
		{
			string c = (color ?? "").Trim().TrimStart('#');
			int rgb;
			if (c.Length != 6 || !int.TryParse(c, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb)) {
				if (c != "") {
					TError.Log("Not a colour (#rrggbb): " + color);
				}
				return Color.white;
			}
			return new Color(((rgb >> 16) & 0xff) / 255.0f, ((rgb >> 8) & 0xff) / 255.0f, (rgb & 0xff) / 255.0f);
		}

		public static int GetFontSize(string fontSize, float areaHeight)
		{
			return (int)Math.Round(GetLength(fontSize, areaHeight, 16.0f));
		}

		/// <summary>
		/// Eight copies of the text, offset by width pixels in each direction around (x, y) and just
		/// behind it, in the border colour. The caller gives them the text.
		/// </summary>
		public static ArrayList CreateBorderObject(int width, string name, float x, float y, Color color)
		{
			ArrayList border = new ArrayList();
			for (int dx = -1; dx <= 1; dx++) {
				for (int dy = -1; dy <= 1; dy++) {
					if (dx == 0 && dy == 0) {
						continue;
					}
					GameObject obj = new GameObject(name + "Border");
					obj.transform.position = new Vector3(0, 0, 99);
					GUIText text = obj.AddComponent<GUIText>();
					text.pixelOffset = new Vector2(x + dx * width, y + dy * width);
					text.material.color = color;
					border.Add(obj);
				}
			}
			return border;
		}

		// A length in pixels, or in percent of whole; anything else is the default.
		public static float GetLength(string value, float whole, float defaultValue)
		{
			bool percent;
			float v;
			if (!Parse(value, out v, out percent)) {
				return defaultValue;
			}
			return percent ? whole * v / 100.0f : v;
		}

		static float GetPosition(string value, float whole)
		{
			bool percent;
			float v;
			if (!Parse(value, out v, out percent)) {
				return whole / 2;
			}
			return percent ? whole / 2 + whole * v / 100.0f : v;
		}

		static bool Parse(string value, out float v, out bool percent)
		{
			string s = (value ?? "").Trim();
			percent = s.EndsWith("%");
			if (percent) {
				s = s.Substring(0, s.Length - 1).Trim();
			}
			if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) {
				if (s != "") {
					TError.Log("Not a length in pixels or percent: " + value);
				}
				return false;
			}
			return true;
		}
	}
}
