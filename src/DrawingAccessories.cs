using System.Collections;
using UnityEngine;

namespace DrawingHelper
{
	/// <summary>
	/// Sizes, positions, colours and borders of captions and drawings, from their attribute text.
	/// </summary>
	public static class DrawingAccessories
	{
		public static void GetPlaneSize(string width, string height, float screenWidth, float screenHeight, out float planeWidth, out float planeHeight)
		{
			planeWidth = screenWidth;
			planeHeight = screenHeight;
		}

		public static void GetXYPosition(string x, string y, float screenWidth, float screenHeight, out float posX, out float posY)
		{
			posX = 0.0f;
			posY = 0.0f;
		}

		public static Color GetColor(string color)
		{
			return Color.white;
		}

		public static int GetFontSize(string fontSize, float areaHeight)
		{
			return 0;
		}

		public static ArrayList CreateBorderObject(int width, string name, float x, float y, Color color)
		{
			return new ArrayList();
		}
	}
}
