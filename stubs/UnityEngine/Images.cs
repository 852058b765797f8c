// Stands in for Unity's textures: images decoded through StbImageSharp, a movie whose length is read
// from its Ogg/Theora headers and which plays against frame time (no frames are decoded), and a webcam
// with one stand-in device that shows nothing.
using System;
using System.IO;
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

	public sealed class MovieTexture : Texture {
		float m_duration;
		float m_time;
		bool m_playing;

		internal MovieTexture(byte[] data, string name) {
			this.name = name;
			ReadOgg(data);
		}

		public float duration { get { return m_duration; } }
		public bool isPlaying { get { return m_playing; } }
		public bool loop { get; set; }
		public AudioClip audioClip { get; private set; }

		public void Play() {
			m_playing = true;
			if (!Host.movies.Contains(this)) Host.movies.Add(this);
		}

		public void Pause() { m_playing = false; }

		public void Stop() {
			m_playing = false;
			m_time = 0;
			Host.movies.Remove(this);
		}

		internal void Tick(float dt) {
			if (!m_playing) return;
			m_time += dt;
			if (m_time < m_duration) return;
			if (loop && m_duration > 0) m_time %= m_duration;
			else Stop();
		}

		// The duration is the granule position of the Theora stream's last page over its frame rate.
		// The pages of a Vorbis stream, if any, make the movie's audio clip.
		void ReadOgg(byte[] d) {
			int serial = 0, shift = 0, vrev = 0, audioSerial = 0;
			bool found = false, audio = false;
			MemoryStream sound = new MemoryStream();
			long last = -1;
			double fps = 0;
			int pos = 0;
			while (pos + 27 <= d.Length) {
				if (d[pos] != 'O' || d[pos + 1] != 'g' || d[pos + 2] != 'g' || d[pos + 3] != 'S') {
					pos++;
					continue;
				}
				long granule = BitConverter.ToInt64(d, pos + 6);
				int ser = BitConverter.ToInt32(d, pos + 14);
				int segments = d[pos + 26], body = pos + 27 + segments, size = 0;
				if (body > d.Length) break;
				for (int i = 0; i < segments; i++) size += d[pos + 27 + i];
				if (!found && (d[pos + 5] & 2) != 0 && body + 42 <= d.Length && d[body] == 0x80 && d[body + 1] == 't' && d[body + 2] == 'h') {
					found = true;
					serial = ser;
					vrev = d[body + 9];
					m_width = (int)BE(d, body + 14, 3);
					m_height = (int)BE(d, body + 17, 3);
					long num = BE(d, body + 22, 4), den = BE(d, body + 26, 4);
					fps = den > 0 ? (double)num / den : 0;
					shift = ((d[body + 40] & 3) << 3) | (d[body + 41] >> 5);
				} else if (found && ser == serial && granule != -1) {
					last = granule;
				}
				if (!audio && (d[pos + 5] & 2) != 0 && body + 7 <= d.Length && d[body] == 1 && d[body + 1] == 'v' && d[body + 2] == 'o') {
					audio = true;
					audioSerial = ser;
				}
				if (audio && ser == audioSerial) sound.Write(d, pos, Math.Min(body + size, d.Length) - pos);
				pos = body + size;
			}
			try {
				if (audio) audioClip = AudioClip.Decode(sound.ToArray(), name);
			} catch (Exception) {
				audioClip = null;
			}
			if (!found || last < 0 || fps <= 0) return;
			long frames = (last >> shift) + (last & ((1L << shift) - 1));
			if (vrev == 0) frames++;
			m_duration = (float)(frames / fps);
		}

		static long BE(byte[] d, int at, int n) {
			long v = 0;
			for (int i = 0; i < n; i++) v = (v << 8) | d[at + i];
			return v;
		}
	}

	public struct WebCamDevice {
		public string name { get; internal set; }
	}

	public sealed class WebCamTexture : Texture {
		bool m_playing;

		public WebCamTexture() : this(devices[0].name) { }

		public WebCamTexture(string deviceName) {
			this.deviceName = deviceName;
			m_width = 640;
			m_height = 480;
		}

		public static WebCamDevice[] devices {
			get { return new WebCamDevice[] { new WebCamDevice { name = "Stand-in Camera" } }; }
		}

		public string deviceName { get; set; }
		public bool isPlaying { get { return m_playing; } }

		public void Play() { m_playing = true; }
		public void Pause() { m_playing = false; }
		public void Stop() { m_playing = false; }
	}
}
