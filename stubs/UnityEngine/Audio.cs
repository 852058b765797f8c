// Stands in for Unity's audio: clips hold their samples (WAV read here, Ogg Vorbis through NVorbis);
// a source plays against frame time and nothing is heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class AudioClip : Object {
		internal float[] data;
		int m_samples, m_channels, m_frequency;

		AudioClip(string name, int samples, int channels, int frequency) {
			this.name = name;
			m_samples = samples;
			m_channels = channels;
			m_frequency = frequency;
			data = new float[samples * channels];
		}

		public int samples { get { return m_samples; } }
		public int channels { get { return m_channels; } }
		public int frequency { get { return m_frequency; } }
		public float length { get { return m_frequency > 0 ? (float)m_samples / m_frequency : 0; } }

		/// <summary>
		/// The _3D and stream arguments are ignored in this stub. In Unity they choose 3D or 2D
		/// playback and whether the clip streams.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
			if (lengthSamples <= 0 || channels <= 0 || frequency <= 0) throw new ArgumentException("AudioClip.Create: lengths, channels and frequency must be positive");
			return new AudioClip(name, lengthSamples, channels, frequency);
		}

		// Offsets are in samples per channel; the data wraps around the clip's end, as in Unity.
		public bool SetData(float[] data, int offsetSamples) {
			if (data == null || this.data.Length == 0) return false;
			int at = offsetSamples * m_channels;
			for (int i = 0; i < data.Length; i++) this.data[(at + i) % this.data.Length] = data[i];
			return true;
		}

		// Reads a RIFF/WAVE (PCM, 8 or 16 bits) or an Ogg Vorbis file.
		internal static AudioClip Decode(byte[] b, string name) {
			if (b.Length >= 12 && Encoding.ASCII.GetString(b, 0, 4) == "RIFF" && Encoding.ASCII.GetString(b, 8, 4) == "WAVE") return ReadWav(b, name);
			if (b.Length >= 4 && Encoding.ASCII.GetString(b, 0, 4) == "OggS") return ReadOgg(b, name);
			throw new InvalidDataException("not a WAV or Ogg Vorbis file");
		}

		static AudioClip ReadWav(byte[] b, string name) {
			int format = 0, channels = 0, rate = 0, bits = 0, pos = 12;
			while (pos + 8 <= b.Length) {
				string id = Encoding.ASCII.GetString(b, pos, 4);
				int size = BitConverter.ToInt32(b, pos + 4), body = pos + 8;
				if (id == "fmt ") {
					format = BitConverter.ToUInt16(b, body);
					channels = BitConverter.ToUInt16(b, body + 2);
					rate = BitConverter.ToInt32(b, body + 4);
					bits = BitConverter.ToUInt16(b, body + 14);
				} else if (id == "data") {
					if (format != 1 && format != 0xFFFE || (bits != 8 && bits != 16) || channels < 1) throw new InvalidDataException("only 8- or 16-bit PCM WAV is read");
					size = Math.Min(size, b.Length - body);
					int n = size / (bits / 8) / channels;
					AudioClip clip = new AudioClip(name, n, channels, rate);
					for (int i = 0; i < n * channels; i++) {
						clip.data[i] = bits == 8 ? (b[body + i] - 128) / 128f : BitConverter.ToInt16(b, body + 2 * i) / 32768f;
					}
					return clip;
				}
				pos = body + size + (size & 1);
			}
			throw new InvalidDataException("WAV file without data");
		}

		static AudioClip ReadOgg(byte[] b, string name) {
			using (NVorbis.VorbisReader r = new NVorbis.VorbisReader(new MemoryStream(b), true)) {
				List<float> all = new List<float>();
				float[] buf = new float[4096 * r.Channels];
				int got;
				while ((got = r.ReadSamples(buf, 0, buf.Length)) > 0) {
					for (int i = 0; i < got; i++) all.Add(buf[i]);
				}
				AudioClip clip = new AudioClip(name, all.Count / r.Channels, r.Channels, r.SampleRate);
				all.CopyTo(0, clip.data, 0, clip.data.Length);
				return clip;
			}
		}
	}

	public sealed class AudioSource : Behaviour {
		AudioClip m_clip;
		float m_time;
		float m_volume = 1;
		bool m_playing, m_paused;

		public AudioClip clip {
			get { return m_clip; }
			set {
				m_clip = value;
				m_time = 0;
				m_playing = m_paused = false;
			}
		}

		public float volume {
			get { return m_volume; }
			set { m_volume = Mathf.Clamp01(value); }
		}

		public bool isPlaying { get { return m_playing; } }

		public float time {
			get { return m_time; }
			set { m_time = m_clip == null ? 0 : Mathf.Clamp(value, 0, m_clip.length); }
		}

		// Plays from the current time (a paused source resumes; a playing one starts over).
		public void Play() {
			if (m_clip == null) return;
			if (m_playing) m_time = 0;
			m_playing = true;
			m_paused = false;
		}

		public void Stop() {
			m_playing = m_paused = false;
			m_time = 0;
		}

		public void Pause() {
			if (m_playing) m_paused = true;
			m_playing = false;
		}

		// The last samples played up to the play position, at the source's volume; zeros when silent.
		public void GetOutputData(float[] samples, int channel) {
			// The result is built from the clip's own samples at the play position in this stub,
			// with no mixing or effects, unlike Unity, which reads what the source actually
			// outputs.
			Array.Clear(samples, 0, samples.Length);
			if (!m_playing || m_clip == null || channel < 0 || channel >= m_clip.channels) return;
			int ch = m_clip.channels, n = samples.Length, pos = (int)(m_time * m_clip.frequency);
			for (int i = 0; i < n; i++) {
				int s = pos - n + i;
				if (s >= 0 && s < m_clip.samples) samples[i] = m_clip.data[s * ch + channel] * m_volume;
			}
		}

		internal override void Tick(float dt) {
			if (!m_playing || m_clip == null) return;
			m_time += dt;
			if (m_time < m_clip.length) return;
			m_playing = false;
			m_time = 0;
		}

		internal override string Describe() {
			return "AudioSource clip=" + (m_clip != null ? m_clip.name : "none") + (m_playing ? " playing" : m_paused ? " paused" : " stopped")
				+ " time=" + Host.F(m_time) + " volume=" + Host.F(m_volume);
		}
	}

	public sealed class AudioListener : Behaviour { }
}
