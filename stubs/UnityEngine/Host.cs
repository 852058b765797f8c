// Stands in for Unity's player loop and its statics (Time, Screen, Debug, Application, coroutines).
// Host.RunFrame runs one frame at a fixed step; Host.DumpScene prints the scene in place of the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer, Android, LinuxPlayer }

	public static class Host {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static int tick;
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static void RunFrame(float deltaTime) {
			Time.deltaTime = deltaTime;
			Time.timeD += deltaTime;
			Time.time = (float)Time.timeD;
			Time.frameCount++;

			// Each frame here sends only the Start and Update messages. Unity also sends
			// FixedUpdate and LateUpdate in its player loop.
			Component[] comps = components.ToArray();
			foreach (Component c in comps) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.started || !Live(mb)) continue;
				mb.started = true;
				object r = CallMessage(mb, "Start");
				if (r is IEnumerator) mb.StartCoroutine((IEnumerator)r);
			}
			foreach (Component c in comps) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || !mb.started || !Live(mb)) continue;
				CallMessage(mb, "Update");
			}

			ResumeCoroutines(false);
			foreach (Component c in components.ToArray()) {
				if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).enabled)) c.Tick(deltaTime);
			}
			ResumeCoroutines(true);

			Object[] doomed = pendingDestroy.ToArray();
			pendingDestroy.Clear();
			foreach (Object o in doomed) if (!o.destroyed) DestroyNow(o);
		}

		static bool Live(Behaviour b) {
			return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		static void ResumeCoroutines(bool endOfFrame) {
			tick++;
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) {
					c.done = true;
					continue;
				}
				if (c.Ready(endOfFrame)) c.Step();
			}
			coroutines.RemoveAll(c => c.done);
		}

		public static void Reset() {
			foreach (GameObject g in objects) {
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear();
			components.Clear();
			foreach (Coroutine c in coroutines) c.done = true;
			coroutines.Clear();
			pendingDestroy.Clear();
			Resources.loaded.Clear();
			Time.time = 0;
			Time.timeD = 0;
			Time.deltaTime = 0;
			Time.frameCount = 0;
			tick = 0;
		}

		internal static void DestroyNow(Object o) {
			if (o is GameObject) {
				GameObject g = (GameObject)o;
				foreach (Transform child in g.transform) DestroyNow(child.gameObject);
				g.transform.Attach(null);
				foreach (Component c in g.components) {
					c.destroyed = true;
					components.Remove(c);
				}
				objects.Remove(g);
			} else if (o is Component) {
				Component c = (Component)o;
				if (c is Transform) {
					Debug.LogError("Destroying the transform component is not permitted.");
					return;
				}
				if (c.gameObject != null) c.gameObject.components.Remove(c);
				components.Remove(c);
			}
			o.destroyed = true;
		}

		// Finds a method by name on the type or its bases, public or not, with the given parameter count.
		internal static MethodInfo FindMethod(Type type, string name, int parameters = 0) {
			string key = type.FullName + ":" + name + ":" + parameters;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition) {
						found = m;
						break;
					}
				}
			}
			methods[key] = found;
			return found;
		}

		internal static object CallMessage(Component c, string name) {
			MethodInfo m = FindMethod(c.GetType(), name);
			return m == null ? null : Call(c, m);
		}

		// Like Unity, an exception in a script is logged and the frame goes on.
		internal static object Call(object target, MethodInfo m) {
			try {
				return m.Invoke(target, null);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
			}
			return null;
		}

		public static string DumpScene() {
			StringBuilder sb = new StringBuilder();
			sb.Append("ambient=").Append(F(RenderSettings.ambientLight)).Append('\n');
			foreach (GameObject g in objects) if (g.transform.parent == null) Dump(sb, g, "");
			return sb.ToString();
		}

		static void Dump(StringBuilder sb, GameObject g, string indent) {
			Transform t = g.transform;
			sb.Append(indent).Append(g.name).Append(g.activeSelf ? " [active]" : " [inactive]");
			if ((g.hideFlags & HideFlags.HideInHierarchy) != 0) sb.Append(" hidden");
			sb.Append(" pos=").Append(F(t.position)).Append(" rot=").Append(Angles(t.eulerAngles)).Append(" scale=").Append(F(t.localScale)).Append('\n');
			foreach (Component c in g.components) {
				string s = c.Describe();
				if (s != null) sb.Append(indent).Append("  ").Append(s).Append('\n');
			}
			foreach (Transform child in t) Dump(sb, child.gameObject, indent + "  ");
		}

		internal static string F(float v) {
			v = (float)Math.Round(v, 2);
			if (v == 0) v = 0;
			return v.ToString("0.00", CultureInfo.InvariantCulture);
		}

		internal static string F(Vector3 v) { return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")"; }
		internal static string F(Vector2 v) { return "(" + F(v.x) + ", " + F(v.y) + ")"; }
		internal static string F(Color c) { return "(" + F(c.r) + ", " + F(c.g) + ", " + F(c.b) + ", " + F(c.a) + ")"; }
		internal static string F(Rect r) { return "(" + F(r.x) + ", " + F(r.y) + ", " + F(r.width) + ", " + F(r.height) + ")"; }

		static string Angles(Vector3 v) {
			return F(new Vector3(Wrap(v.x), Wrap(v.y), Wrap(v.z)));
		}

		static float Wrap(float a) {
			return Math.Round(a, 2) >= 360 ? a - 360 : a;
		}
	}

	public sealed class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame { }

	public class AsyncOperation { }

	// A running IEnumerator: it runs at once up to its first yield, then resumes in the frame loop.
	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done = true;
		bool running;
		object wait;
		int yieldFrame;
		int yieldTick;
		double resumeAt;
		List<Coroutine> waiters = new List<Coroutine>();

		internal Coroutine() { }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName) {
			Coroutine c = new Coroutine();
			if (routine == null) return c;
			if (owner.gameObject == null || !owner.gameObject.inScene || !owner.gameObject.activeInHierarchy || owner.destroyed) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return c;
			}
			c.owner = owner;
			c.routine = routine;
			c.methodName = methodName;
			c.done = false;
			Host.coroutines.Add(c);
			c.Step();
			return c;
		}

		internal bool Ready(bool endOfFrame) {
			if (wait is WaitForEndOfFrame) return endOfFrame && yieldTick < Host.tick;
			if (endOfFrame) return false;
			if (wait is Coroutine) return ((Coroutine)wait).done;
			if (Time.frameCount <= yieldFrame) return false;
			if (wait is WaitForSeconds) return Time.timeD >= resumeAt - 1e-6;
			if (wait is WWW) return ((WWW)wait).isDone;
			return true;
		}

		internal void Step() {
			if (done || running) return;
			running = true;
			try {
				while (true) {
					if (!routine.MoveNext()) {
						done = true;
						break;
					}
					wait = routine.Current;
					if (wait is Coroutine && ((Coroutine)wait).done) continue;
					yieldFrame = Time.frameCount;
					yieldTick = Host.tick;
					if (wait is WaitForSeconds) resumeAt = Time.timeD + ((WaitForSeconds)wait).seconds;
					if (wait is Coroutine) ((Coroutine)wait).waiters.Add(this);
					break;
				}
			} catch (Exception e) {
				Debug.LogError(e);
				done = true;
			} finally {
				running = false;
			}
			if (done) {
				foreach (Coroutine w in waiters.ToArray()) {
					if (w.wait == this && !w.done && !w.owner.destroyed && w.owner.gameObject.activeInHierarchy) w.Step();
				}
				waiters.Clear();
			}
		}
	}

	public static class Time {
		internal static double timeD;
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 1280 by 720 in this stub, unlike Unity, which reports the real size of the
		/// screen or window.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine(Text(message)); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + Text(message)); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + Text(message)); }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}

	public static class Application {
		static string m_dataPath;

		// The Assets folder of the first folder above the current one (or above the program) that holds
		// Assets/Resources.
		public static string dataPath {
			get {
				if (m_dataPath == null) {
					m_dataPath = Search(Directory.GetCurrentDirectory()) ?? Search(AppContext.BaseDirectory)
						?? Path.Combine(Directory.GetCurrentDirectory(), "Assets");
					m_dataPath = m_dataPath.Replace('\\', '/');
				}
				return m_dataPath;
			}
		}

		static string Search(string dir) {
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent) {
				if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) return Path.Combine(d.FullName, "Assets");
			}
			return null;
		}

		/// <summary>
		/// Always LinuxPlayer in this stub, whatever the machine, unlike Unity, which reports the
		/// platform the player runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
	}

	public static class Random {
		static System.Random rng = new System.Random();

		/// <summary>
		/// NextDouble never gives 1 here, unlike Unity, where Random.value covers 0 to 1 with both
		/// ends included.
		/// </summary>
		public static float value { get { return (float)rng.NextDouble(); } }
	}
}
