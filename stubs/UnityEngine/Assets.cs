// Stands in for Unity's asset loading: Resources (files under Assets/Resources), plain-text prefabs,
// asset bundles (a .unity3d file holding one such prefab), WWW (file:// and http(s):// for real) and
// the download cache.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Resources {
		static readonly string[] extensions = { ".prefab", ".xml", ".txt", ".bvh", ".json", ".wav", ".ogg", ".png", ".jpg", ".ogv", ".ttf" };
		internal static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// The first file at the path, with a known extension, whose kind of asset the type accepts.
		public static Object Load(string path, Type systemTypeInstance) {
			if (string.IsNullOrEmpty(path) || systemTypeInstance == null) return null;
			foreach (string ext in extensions) {
				if (!systemTypeInstance.IsAssignableFrom(Kind(ext))) continue;
				string file = Application.dataPath + "/Resources/" + path + ext;
				if (!File.Exists(file)) continue;
				Object asset;
				if (loaded.TryGetValue(file, out asset) && asset) return asset;
				asset = FromBytes(File.ReadAllBytes(file), file);
				if (asset != null) loaded[file] = asset;
				return asset;
			}
			return null;
		}

		/// <summary>
		/// Unloads nothing in this stub and gives back an operation with no progress, unlike Unity,
		/// which frees assets that nothing references any more.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		static Type Kind(string ext) {
			switch (ext) {
			case ".prefab": case ".unity3d": return typeof(GameObject);
			case ".wav": case ".ogg": return typeof(AudioClip);
			case ".png": case ".jpg": return typeof(Texture2D);
			case ".ogv": return typeof(MovieTexture);
			case ".ttf": return typeof(Font);
			default: return typeof(TextAsset);
			}
		}

		// Makes the asset a file's extension names; null (with an error logged) when it cannot be read.
		internal static Object FromBytes(byte[] bytes, string file) {
			string name = Path.GetFileNameWithoutExtension(file);
			Type kind = Kind(Path.GetExtension(file).ToLowerInvariant());
			try {
				if (kind == typeof(GameObject)) return Prefab.Parse(Encoding.UTF8.GetString(bytes), name);
				if (kind == typeof(AudioClip)) return AudioClip.Decode(bytes, name);
				if (kind == typeof(Texture2D)) {
					Texture2D t = new Texture2D(2, 2);
					t.name = name;
					return t.LoadImage(bytes) ? t : null;
				}
				if (kind == typeof(MovieTexture)) return new MovieTexture(name, bytes);
				// The font gets only a name here and the file's bytes are ignored, unlike Unity,
				// which loads the font's glyph data from the file.
				if (kind == typeof(Font)) return new Font(name);
				return new TextAsset(bytes, name);
			} catch (Exception e) {
				Debug.LogError("Could not load " + file + ": " + e.Message);
				return null;
			}
		}
	}

	// Plain-text prefab, as held by a .prefab resource or a .unity3d asset bundle:
	//   one line a GameObject, two spaces of indentation per child level; the first line is the root.
	//   A line is:  Name [x y z] Component Component{key=value,key=value} ...
	//   [x y z], optional, is the local position. A component is a type name, looked up in UnityEngine
	//   first, then in every loaded assembly; its settings in braces set its public fields or properties
	//   (numbers, true/false, enum names, colours "r g b a", vectors "x y z", resource paths for assets),
	//   except Animation, whose settings are clip names with their lengths in seconds, and a Renderer's
	//   texture=<resource path>, which becomes its material's texture.
	//   Lines starting with # are comments. Example:
	//     Set
	//       Room [0 0 5] Renderer{texture=Draw/clear} Animation{Walk=1.5,Wave=2}
	//     Light Light TLight
	internal static class Prefab {
		internal static GameObject Parse(string text, string assetName) {
			GameObject root = null;
			List<GameObject> stack = new List<GameObject>();
			foreach (string raw in text.Replace("\r", "").Split('\n')) {
				string line = raw.TrimEnd();
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
				int spaces = 0;
				while (spaces < line.Length && (line[spaces] == ' ' || line[spaces] == '\t')) spaces += line[spaces] == '\t' ? 2 : 1;
				int level = spaces / 2;
				GameObject g = ParseLine(line.Trim());
				if (root == null) {
					root = g;
					stack.Add(g);
					continue;
				}
				if (level < 1) {
					Debug.LogWarning("Prefab " + assetName + ": a second root '" + g.name + "' is put under the first");
					level = 1;
				}
				if (level > stack.Count) level = stack.Count;
				stack.RemoveRange(level, stack.Count - level);
				g.transform.Attach(stack[level - 1].transform);
				stack.Add(g);
			}
			return root;
		}

		static GameObject ParseLine(string line) {
			int i = 0;
			string name = Word(line, ref i);
			GameObject g = new GameObject(name, false);
			while (true) {
				while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
				if (i >= line.Length) break;
				if (line[i] == '[') {
					int end = line.IndexOf(']', i);
					if (end < 0) end = line.Length;
					g.transform.localPosition = ParseVector(line.Substring(i + 1, end - i - 1));
					i = end + 1;
					continue;
				}
				string type = Word(line, ref i);
				string settings = null;
				if (i < line.Length && line[i] == '{') {
					int end = line.IndexOf('}', i);
					if (end < 0) end = line.Length;
					settings = line.Substring(i + 1, end - i - 1);
					i = end + 1;
				}
				Type t = FindType(type);
				if (t == null || !typeof(Component).IsAssignableFrom(t)) {
					Debug.LogWarning("Prefab: unknown component " + type + " on " + name);
					continue;
				}
				Component c = g.GetComponent(t) ?? g.AddComponent(t);
				if (settings != null) {
					foreach (string s in settings.Split(',')) {
						int eq = s.IndexOf('=');
						if (eq > 0) Apply(c, s.Substring(0, eq).Trim(), s.Substring(eq + 1).Trim());
					}
				}
			}
			return g;
		}

		static string Word(string line, ref int i) {
			int start = i;
			while (i < line.Length && !char.IsWhiteSpace(line[i]) && line[i] != '{' && line[i] != '[') i++;
			return line.Substring(start, i - start);
		}

		static Vector3 ParseVector(string s) {
			string[] p = s.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			float[] v = new float[3];
			for (int k = 0; k < 3 && k < p.Length; k++) v[k] = float.Parse(p[k], CultureInfo.InvariantCulture);
			return new Vector3(v[0], v[1], v[2]);
		}

		internal static Type FindType(string name) {
			Type t = typeof(Object).Assembly.GetType("UnityEngine." + name);
			if (t != null) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				t = a.GetType(name);
				if (t != null) return t;
			}
			Assembly entry = Assembly.GetEntryAssembly();
			if (entry == null) return null;
			foreach (AssemblyName an in entry.GetReferencedAssemblies()) {
				try {
					t = Assembly.Load(an).GetType(name);
				} catch (Exception) {
					t = null;
				}
				if (t != null) return t;
			}
			return null;
		}

		static void Apply(Component c, string key, string value) {
			if (c is Animation) {
				float length;
				if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out length)) {
					((Animation)c).AddClip(key, length);
					return;
				}
			}
			if (c is Renderer && key == "texture") {
				((Renderer)c).sharedMaterial.mainTexture = Resources.Load(value, typeof(Texture)) as Texture;
				return;
			}
			try {
				PropertyInfo p = c.GetType().GetProperty(key, BindingFlags.Instance | BindingFlags.Public);
				FieldInfo f = p == null ? c.GetType().GetField(key, BindingFlags.Instance | BindingFlags.Public) : null;
				if (p != null && p.CanWrite) p.SetValue(c, Convert(value, p.PropertyType));
				else if (f != null) f.SetValue(c, Convert(value, f.FieldType));
				else Debug.LogWarning("Prefab: " + c.GetType().Name + " has no setting " + key);
			} catch (Exception e) {
				Debug.LogWarning("Prefab: " + c.GetType().Name + "." + key + "=" + value + ": " + e.Message);
			}
		}

		static object Convert(string v, Type t) {
			if (t == typeof(string)) return v;
			if (t.IsEnum) return Enum.Parse(t, v, true);
			if (t == typeof(Vector3)) return ParseVector(v);
			if (t == typeof(Color)) {
				string[] p = v.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				float[] c = { 0, 0, 0, 1 };
				for (int k = 0; k < 4 && k < p.Length; k++) c[k] = float.Parse(p[k], CultureInfo.InvariantCulture);
				return new Color(c[0], c[1], c[2], c[3]);
			}
			if (typeof(Object).IsAssignableFrom(t)) return Resources.Load(v, t);
			return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
		}
	}

	public class TextAsset : Object {
		byte[] m_bytes;

		internal TextAsset(byte[] bytes, string name) {
			m_bytes = bytes;
			this.name = name;
		}

		public string text { get { return WWW.Decode(m_bytes); } }
	}

	public sealed class Font : Object {
		internal Font(string name) { this.name = name; }
	}

	public sealed class GUISkin : Object {
		internal GUISkin() { }
	}

	public sealed class AssetBundle : Object {
		Object m_mainAsset;

		internal AssetBundle(Object mainAsset, string name) {
			m_mainAsset = mainAsset;
			this.name = name;
		}

		public Object mainAsset { get { return m_mainAsset; } }

		public void Unload(bool unloadAllLoadedObjects) {
			if (unloadAllLoadedObjects && m_mainAsset != null) Host.DestroyNow(m_mainAsset);
			destroyed = true;
		}
	}

	public static class Caching {
		/// <summary>
		/// Always ready in this stub, unlike Unity, where the cache can still be starting up.
		/// </summary>
		public static bool ready { get { return true; } }
		/// <summary>
		/// Deletes nothing and always reports success in this stub, unlike Unity, which clears the
		/// downloaded asset bundles from the cache.
		/// </summary>
		public static bool CleanCache() { return true; }
	}

	// Reads a file:// URL (or a plain path) at once, and an http(s):// URL in the background.
	public sealed class WWW : IDisposable {
		static HttpClient client;
		string m_url;
		byte[] m_bytes;
		string m_error;
		Task m_task;

		public WWW(string url) {
			m_url = url ?? "";
			if (m_url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || m_url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
				if (client == null) client = new HttpClient();
				m_task = Fetch();
				return;
			}
			string path = m_url;
			if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) {
				path = Uri.UnescapeDataString(path.Substring(5));
				while (path.StartsWith("//")) path = path.Substring(1);
			}
			try {
				m_bytes = File.ReadAllBytes(path);
			} catch (Exception) {
				m_error = "Couldn't open file " + path;
			}
		}

		async Task Fetch() {
			try {
				using (HttpResponseMessage r = await client.GetAsync(m_url).ConfigureAwait(false)) {
					if (!r.IsSuccessStatusCode) m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
					else m_bytes = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				}
			} catch (Exception e) {
				m_error = e.Message;
			}
		}

		/// <summary>
		/// The version is ignored and nothing is cached in this stub: each call downloads or reads
		/// again. Unity keeps the bundle in its cache under that version and reuses it.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public bool isDone { get { return m_task == null || m_task.IsCompleted; } }
		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return isDone && m_bytes != null ? m_bytes : new byte[0]; } }
		public string text { get { return Decode(bytes); } }

		internal static string Decode(byte[] b) {
			int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(b, skip, b.Length - skip);
		}

		string FileName {
			get {
				string p = m_url;
				int q = p.IndexOfAny(new char[] { '?', '#' });
				if (q >= 0 && !p.StartsWith("file:")) p = p.Substring(0, q);
				return Path.GetFileNameWithoutExtension(p.Replace('\\', '/').TrimEnd('/'));
			}
		}

		// A download that is not an image gives a small blank texture, as Unity gives a placeholder.
		public Texture2D texture {
			get {
				Texture2D t = new Texture2D(8, 8);
				if (!t.LoadImage(bytes)) t = new Texture2D(8, 8);
				t.name = FileName;
				return t;
			}
		}

		public MovieTexture movie {
			get {
				if (!isDone || m_bytes == null) return null;
				try {
					return new MovieTexture(FileName, m_bytes);
				} catch (Exception e) {
					Debug.LogError("Could not read a movie from " + m_url + ": " + e.Message);
					return null;
				}
			}
		}

		public AudioClip audioClip { get { return GetAudioClip(true); } }

		/// <summary>
		/// The threeD argument is ignored in this stub, unlike Unity, where it decides whether the
		/// clip plays as 3D or 2D sound.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD) {
			if (!isDone || m_bytes == null) return null;
			try {
				return AudioClip.Decode(m_bytes, FileName);
			} catch (Exception e) {
				Debug.LogError("Could not read audio from " + m_url + ": " + e.Message);
				return null;
			}
		}

		public AssetBundle assetBundle {
			get {
				if (!isDone || m_bytes == null) return null;
				return new AssetBundle(Prefab.Parse(Decode(m_bytes), FileName), FileName);
			}
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which stops a running download and frees its
		/// data.
		/// </summary>
		public void Dispose() { }
	}
}
