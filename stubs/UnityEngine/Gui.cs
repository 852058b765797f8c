// Stands in for Unity's legacy on-screen GUI elements: nothing is drawn; GUIText measures its text by
// a plain estimate from font size and length, and the scene dump shows what would be on screen.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	// Unity's value: GUIText.GetScreenRect reads the anchor's row and column from it.
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleCenter = 4 }

	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

	public enum FontStyle { Normal }

	public class GUIElement : Behaviour {
		public virtual Rect GetScreenRect() { return new Rect(0, 0, 0, 0); }

		// The transform position in viewport units, in pixels.
		internal Vector2 ScreenPoint() {
			Vector3 p = transform != null ? transform.position : Vector3.zero;
			return new Vector2(p.x * Screen.width, p.y * Screen.height);
		}
	}

	public sealed class GUIText : GUIElement {
		Material m_material;

		public GUIText() { }

		public string text { get; set; } = "";
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public Font font { get; set; }
		public bool richText { get; set; } = true;
		public Vector2 pixelOffset { get; set; }

		public Material material {
			get {
				if (m_material == null) m_material = new Material("Font Material");
				return m_material;
			}
			set { m_material = value; }
		}

		// About half the font size a character, the font size a line (16 when fontSize is 0).
		public override Rect GetScreenRect() {
			string t = text ?? "";
			if (richText) t = Regex.Replace(t, "</?(b|i|size|color)(=[^>]*)?>", "");
			if (t.Length == 0) return new Rect(0, 0, 0, 0);
			string[] lines = t.Replace("\r", "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			float size = fontSize > 0 ? fontSize : 16;
			float w = 0.5f * size * longest, h = size * lines.Length;
			Vector2 p = ScreenPoint();
			p.x += pixelOffset.x;
			p.y += pixelOffset.y;
			int col = (int)anchor % 3, row = (int)anchor / 3;
			float y = row == 0 ? p.y - h : row == 1 ? p.y - h / 2 : p.y;
			return new Rect(p.x - w * col / 2, y, w, h);
		}

		internal override string Describe() {
			string t = text == null ? "" : text.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "").Replace("\"", "\\\"");
			return "GUIText " + (enabled ? "enabled" : "disabled") + " text=\"" + t + "\" fontSize=" + fontSize + " pixelOffset=" + Host.F(pixelOffset)
				+ " anchor=" + anchor + " color=" + Host.F(material.color);
		}
	}

	public sealed class GUITexture : GUIElement {
		public Texture texture { get; set; }
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }

		internal override string Describe() {
			return "GUITexture " + (enabled ? "enabled" : "disabled") + " texture=" + (texture != null ? texture.name : "none")
				+ " color=" + Host.F(color) + " pixelInset=" + Host.F(pixelInset);
		}
	}
}
