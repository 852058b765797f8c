// Stands in for Unity's movie and webcam textures. A movie decoder and a camera device are not
// rebuilt: a MovieTexture reads only its size and length (from an Ogg Theora file's headers and
// granule positions), and plays against frame time; a WebCamTexture stands for one device
// that plays, pauses and stops. No picture is decoded or captured.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class MovieTexture : Texture {
		float m_duration;
		bool m_playing;
		double m_startAt;	// frame time at which the play position was 0
		double m_pausedAt;	// play position kept by Pause

		internal MovieTexture(string name, byte[] bytes) {
			this.name = name;
			ReadTheora(bytes);
		}

		public float duration { get { return m_duration; } }
		public bool loop { get; set; }

		public bool isPlaying {
			get {
				if (m_playing && !loop && Time.timeD - m_startAt >= m_duration) {
					m_playing = false;
					m_pausedAt = 0;
				}
				return m_playing;
			}
		}

		// Goes on from where Pause left it, else from the start.
		public void Play() {
			if (isPlaying) return;
			m_startAt = Time.timeD - m_pausedAt;
			m_playing = true;
		}

		public void Pause() {
			if (!isPlaying) return;
			m_pausedAt = Time.timeD - m_startAt;
			m_playing = false;
		}

		public void Stop() {
			m_playing = false;
			m_pausedAt = 0;
		}

		// The Theora identification header gives the picture size, the frame rate and the granule
		// shift; the granule positions of the first and last video pages give the frames between.
		void ReadTheora(byte[] b) {
			int frn = 0, frd = 0, shift = 0, version = 0, serial = 0;
			long first = -1, last = -1;
			for (int pos = 0; pos + 27 <= b.Length; ) {
				if (Encoding.ASCII.GetString(b, pos, 4) != "OggS") throw new InvalidDataException("not an Ogg file");
				long gp = BitConverter.ToInt64(b, pos + 6);
				int sn = BitConverter.ToInt32(b, pos + 14);
				int segments = b[pos + 26], body = pos + 27 + segments, size = 0, packets = 0;
				for (int i = 0; i < segments; i++) {
					size += b[pos + 27 + i];
					if (b[pos + 27 + i] < 255) packets++;
				}
				if (frn == 0 && size >= 42 && b[body] == 0x80 && Encoding.ASCII.GetString(b, body + 1, 6) == "theora") {
					serial = sn;
					version = (b[body + 7] << 16) | (b[body + 8] << 8) | b[body + 9];
					m_width = (b[body + 14] << 16) | (b[body + 15] << 8) | b[body + 16];
					m_height = (b[body + 17] << 16) | (b[body + 18] << 8) | b[body + 19];
					frn = (b[body + 22] << 24) | (b[body + 23] << 16) | (b[body + 24] << 8) | b[body + 25];
					frd = (b[body + 26] << 24) | (b[body + 27] << 16) | (b[body + 28] << 8) | b[body + 29];
					shift = ((b[body + 40] & 0x03) << 3) | (b[body + 41] >> 5);
				} else if (frn != 0 && sn == serial && gp > 0) {
					// A granule position is the number of the page's last frame (counted from 1 since
					// Theora 3.2.1, from 0 before).
					last = (gp >> shift) + (gp & ((1L << shift) - 1)) + (version < 0x030201 ? 1 : 0);
					if (first < 0) first = last - packets + 1;
				}
				pos = body + size;
			}
			if (frn == 0 || frd == 0) throw new InvalidDataException("no Theora stream");
			if (first > 0) m_duration = (float)((double)(last - first + 1) * frd / frn);
		}
	}

	public struct WebCamDevice {
		string m_name;

		internal WebCamDevice(string name) { m_name = name; }

		public string name { get { return m_name; } }
	}

	public sealed class WebCamTexture : Texture {
		public static WebCamDevice[] devices { get { return new WebCamDevice[] { new WebCamDevice("Stand-in camera") }; } }

		public WebCamTexture(string deviceName) {
			name = deviceName;
			m_width = 640;
			m_height = 480;
		}

		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
	}
}
