// Stands in for Unity's textures: images decoded through StbImageSharp (movies and webcams: Movies.cs).
using System;
using StbImageSharp;

namespace UnityEngine
{
	public class Texture : Object {
		internal int m_width, m_height;

		public virtual int width { get { return m_width; } }
		public virtual int height { get { return m_height; } }
	}

	public sealed class Texture2D : Texture {
		Color[] pixels;

		public Texture2D(int width, int height) {
			m_width = width;
			m_height = height;
			pixels = new Color[width * height];
		}

		public void SetPixels(Color[] colors) {
			if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Texture2D.SetPixels: array size does not match the texture");
			Array.Copy(colors, pixels, pixels.Length);
		}

		// Rows from the bottom up, as in Unity.
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		/// <summary>
		/// Does nothing in this stub, unlike Unity, where Apply uploads the pixels set by SetPixels
		/// to the GPU.
		/// </summary>
		public void Apply(bool updateMipmaps) { }

		public bool LoadImage(byte[] data) {
			ImageResult img;
			try {
				img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			} catch (Exception) {
				return false;
			}
			if (img == null) return false;
			m_width = img.Width;
			m_height = img.Height;
			pixels = new Color[m_width * m_height];
			for (int y = 0; y < m_height; y++) {
				int src = (m_height - 1 - y) * m_width * 4;
				for (int x = 0; x < m_width; x++, src += 4) {
					pixels[y * m_width + x] = new Color32(img.Data[src], img.Data[src + 1], img.Data[src + 2], img.Data[src + 3]);
				}
			}
			return true;
		}
	}
}
