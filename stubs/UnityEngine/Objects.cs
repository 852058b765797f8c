// A plain stand-in for the Unity engine: nothing is drawn, and a scene dump (Host.DumpScene) stands in
// for the screen. This file stands in for Unity's objects: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, with Awake/Start/Update found by reflection as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { HideInHierarchy = 1 }

	public enum SendMessageOptions { DontRequireReceiver = 1 }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute {
		internal Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class Object {
		string m_name = "";
		internal bool destroyed;

		public virtual string name {
			get { return m_name; }
			set { m_name = value; }
		}

		public HideFlags hideFlags { get; set; }

		static bool IsNull(Object o) {
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) {
			if (other == null) return IsNull(this);
			return other is Object o && this == o;
		}

		public override int GetHashCode() { return base.GetHashCode(); }

		// Unity destroys at the end of the frame; the object stays usable until then.
		public static void Destroy(Object obj) {
			if (IsNull(obj)) return;
			Host.pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj) {
			if (IsNull(obj)) return;
			Host.DestroyNow(obj);
		}

		public static Object Instantiate(Object original) {
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject root = original as GameObject;
			Component comp = original as Component;
			if (comp != null) root = comp.gameObject;
			if (root == null) {
				// MemberwiseClone makes a shallow copy, so reference fields such as a Texture2D's
				// pixel array stay shared with the original, unlike Unity's Instantiate, which
				// gives the copy its own data.
				Object copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject rootCopy = CopyTree(root, null, map);
			rootCopy.name = root.name + "(Clone)";
			foreach (KeyValuePair<object, object> kv in map) {
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields((Component)kv.Key, (Component)kv.Value, map);
			}
			rootCopy.EnterScene();
			return comp != null ? (Object)map[comp] : rootCopy;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map) {
			GameObject dst = new GameObject(src.name, false);
			dst.layer = src.layer;
			dst.hideFlags = src.hideFlags;
			dst.activeSelf_ = src.activeSelf_;
			map[src] = dst;
			map[src.transform] = dst.transform;
			Transform t = dst.transform;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			if (parent != null) t.Attach(parent);
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject_ = dst;
				dst.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.transform) CopyTree(child.gameObject, t, map);
			return dst;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map) {
			for (Type t = src.GetType(); t != typeof(Component) && t != null; t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(MonoBehaviour)) continue;
					// A script's fields are copied only where Unity serializes them; the rest keep the new instance's initialisers.
					if (t.Assembly != typeof(Object).Assembly && !Serialized(f)) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
			if (src is Behaviour) ((Behaviour)dst).enabled = ((Behaviour)src).enabled;
			dst.Copied();
		}

		static bool Serialized(FieldInfo f) {
			// A public field marked [NonSerialized] still counts as serialized here, unlike Unity,
			// which leaves it out.
			return (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && Serialized(f.FieldType);
		}

		// Plain values, Unity's objects and value types, and arrays and lists of them.
		static bool Serialized(Type t) {
			if (t.IsArray) return Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
			// A script's own classes and structs never count here, so fields of those types keep
			// the new instance's initialisers, unlike Unity, which serializes the ones marked
			// [Serializable].
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
		}

		// An array or list becomes a new one, so that no copy shares it.
		static object Remap(object v, Dictionary<object, object> map) {
			if (v == null) return null;
			object m;
			if (v is Object && map.TryGetValue(v, out m)) return m;
			Type t = v.GetType();
			if (t.IsArray) {
				Array a = (Array)v, b = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(Remap(a.GetValue(i), map), i);
				return b;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList a = (IList)v, b = (IList)Activator.CreateInstance(t);
				foreach (object o in a) b.Add(Remap(o, map));
				return b;
			}
			return v;
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool inScene;
		internal bool activeSelf_ = true;
		Transform m_transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool scene) {
			this.name = name;
			m_transform = new Transform();
			m_transform.gameObject_ = this;
			components.Add(m_transform);
			if (scene) EnterScene();
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public bool activeSelf { get { return activeSelf_; } }

		public void SetActive(bool value) {
			activeSelf_ = value;
			// SetActive sends no OnEnable or OnDisable in this stub, unlike Unity; turning an
			// object on only sends Awake to components that have not had it yet.
			if (value && inScene && activeInHierarchy) AwakeTree();
		}

		public bool activeInHierarchy {
			get {
				if (!activeSelf_) return false;
				Transform p = m_transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		// Puts this hierarchy (built outside the scene) into the scene, then wakes it.
		internal void EnterScene() {
			inScene = true;
			Host.objects.Add(this);
			foreach (Component c in components) Host.components.Add(c);
			foreach (Transform child in m_transform) child.gameObject.EnterScene();
			if (m_transform.parent == null && activeInHierarchy) AwakeTree();
		}

		void AwakeTree() {
			foreach (Component c in components.ToArray()) c.Wake();
			foreach (Transform child in m_transform) if (child.gameObject.activeSelf_) child.gameObject.AwakeTree();
		}

		public static GameObject Find(string name) {
			foreach (GameObject g in Host.objects) {
				// A path such as "Parent/Child" matches no object here, since only whole names are
				// compared, unlike Unity, which follows such a path down the hierarchy.
				if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (r.type != null && GetComponent(r.type) == null) AddComponent(r.type);
			}
			if (type == typeof(Transform)) return m_transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject_ = this;
			components.Add(c);
			if (inScene) {
				Host.components.Add(c);
				if (activeInHierarchy) c.Wake();
			}
			return c;
		}

		public T GetComponent<T>() {
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(string type) {
			foreach (Component c in components) {
				if (c.GetType().Name == type || c.GetType().FullName == type) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() {
			List<T> found = new List<T>();
			Collect(this, found, true);
			return found.Count > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() {
			List<T> found = new List<T>();
			Collect(this, found, false);
			return found.ToArray();
		}

		static void Collect<T>(GameObject g, List<T> found, bool first) {
			if (!g.activeInHierarchy) return;
			foreach (Component c in g.components) {
				if (c is T) {
					found.Add((T)(object)c);
					if (first) return;
				}
			}
			foreach (Transform child in g.m_transform) {
				Collect(child.gameObject, found, first);
				if (first && found.Count > 0) return;
			}
		}

		/// <summary>
		/// options is ignored: a name that no script has is passed over silently whatever it says,
		/// unlike Unity, which logs an error when a receiver is required.
		/// </summary>
		public void SendMessage(string methodName, SendMessageOptions options) {
			foreach (Component c in components.ToArray()) {
				if (!(c is MonoBehaviour)) continue;
				MethodInfo m = Host.FindMethod(c.GetType(), methodName);
				if (m == null) continue;
				Host.Call(c, m);
			}
		}
	}

	public class Component : Object {
		internal GameObject gameObject_;
		internal bool awoken;

		public GameObject gameObject { get { return gameObject_; } }
		public Transform transform { get { return gameObject_ != null ? gameObject_.transform : null; } }

		public override string name {
			get { return gameObject_ != null ? gameObject_.name : base.name; }
			set { if (gameObject_ != null) gameObject_.name = value; else base.name = value; }
		}

		public T GetComponent<T>() { return gameObject_ != null ? gameObject_.GetComponent<T>() : default(T); }
		public T GetComponentInChildren<T>() { return gameObject_ != null ? gameObject_.GetComponentInChildren<T>() : default(T); }
		public T[] GetComponentsInChildren<T>() { return gameObject_ != null ? gameObject_.GetComponentsInChildren<T>() : new T[0]; }

		internal void Wake() {
			if (awoken) return;
			awoken = true;
			if (this is MonoBehaviour) Host.CallMessage(this, "Awake");
		}

		// Per-frame work of the engine's own components (playing audio and animations).
		internal virtual void Tick(float dt) { }

		// Called on a copy made by Instantiate, after its fields were copied.
		internal virtual void Copied() { }

		// The component's line in the scene dump; null for scripts.
		internal virtual string Describe() { return null; }
	}

	public class Behaviour : Component {
		bool m_enabled = true;

		public bool enabled {
			get { return m_enabled; }
			// Only the flag changes in this stub, unlike Unity, which sends OnEnable or OnDisable
			// to a script when this changes while its object is active.
			set { m_enabled = value; }
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			return Coroutine.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName, object value) {
			MethodInfo m = Host.FindMethod(GetType(), methodName, 1) ?? Host.FindMethod(GetType(), methodName);
			if (m == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return new Coroutine();
			}
			IEnumerator routine = m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : null) as IEnumerator;
			return Coroutine.Start(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) {
			foreach (Coroutine c in Host.coroutines) if (c.owner == this && c.methodName == methodName) c.done = true;
		}
	}

	public class Transform : Component, IEnumerable {
		Transform m_parent;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 position {
			get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale {
			get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
		}

		// Setting the parent keeps the world position, rotation and scale, as Unity does.
		public Transform parent {
			get { return m_parent; }
			set {
				if (value == this) return;
				Vector3 p = position;
				Quaternion r = rotation;
				Vector3 s = lossyScale;
				Attach(value);
				position = p;
				rotation = r;
				localScale = m_parent == null ? s : Div(s, m_parent.lossyScale);
			}
		}

		internal void Attach(Transform p) {
			if (m_parent != null) m_parent.children.Remove(this);
			m_parent = p;
			if (p != null) p.children.Add(this);
		}

		internal Vector3 TransformPoint(Vector3 p) {
			Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return m_parent == null ? v : m_parent.TransformPoint(v);
		}

		internal Vector3 InverseTransformPoint(Vector3 p) {
			if (m_parent != null) p = m_parent.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
		}

		static Vector3 Div(Vector3 a, Vector3 b) {
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		public IEnumerator GetEnumerator() {
			return children.ToArray().GetEnumerator();
		}
	}
}
