// Stands in for Unity's scene components: cameras, lights, renderers with their materials, mesh colliders, and legacy
// animations, which hold only clip names and lengths and play against frame time.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class Camera : Behaviour {
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0);
		public float fieldOfView { get; set; } = 60;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000;

		internal override string Describe() {
			return "Camera " + (enabled ? "enabled" : "disabled") + " fov=" + Host.F(fieldOfView) + " rect=" + Host.F(rect)
				+ " background=" + Host.F(backgroundColor) + (orthographic ? " orthographic size=" + Host.F(orthographicSize) : " perspective")
				+ " clip=" + Host.F(nearClipPlane) + ".." + Host.F(farClipPlane);
		}
	}

	public enum LightType { Spot, Directional, Point }

	public sealed class Light : Behaviour {
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1;
		public float range { get; set; } = 10;
		public float spotAngle { get; set; } = 30;

		internal override string Describe() {
			return "Light " + (enabled ? "enabled" : "disabled") + " type=" + type + " color=" + Host.F(color)
				+ " intensity=" + Host.F(intensity) + " range=" + Host.F(range) + " spotAngle=" + Host.F(spotAngle);
		}
	}

	public static class RenderSettings {
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1);
	}

	public sealed class Material : Object {
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }

		internal Material(string name) { this.name = name; }
	}

	public class Renderer : Component {
		Material m_material;

		public bool enabled { get; set; } = true;

		/// <summary>
		/// The getter makes a material named Default-Material the first time it is read, and there
		/// is no setter, unlike Unity, where sharedMaterial can also be assigned.
		/// </summary>
		public Material sharedMaterial {
			get {
				if (m_material == null) m_material = new Material("Default-Material");
				return m_material;
			}
		}

		internal override string Describe() {
			Texture t = m_material != null ? m_material.mainTexture : null;
			return GetType().Name + " " + (enabled ? "enabled" : "disabled") + " texture=" + (t != null ? t.name + " " + t.width + "x" + t.height : "none");
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class MeshCollider : Component {
		internal override string Describe() { return "MeshCollider"; }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	// Keeps the blend-shape weights (0..100) by index; the mesh itself is not kept.
	public sealed class SkinnedMeshRenderer : Renderer {
		SortedDictionary<int, float> m_weights = new SortedDictionary<int, float>();

		public void SetBlendShapeWeight(int index, float value) { m_weights[index] = value; }

		internal override void Copied() { m_weights = new SortedDictionary<int, float>(m_weights); }

		internal override string Describe() {
			StringBuilder s = new StringBuilder(base.Describe());
			foreach (KeyValuePair<int, float> w in m_weights) s.Append(" blendshape" + w.Key + "=" + Host.F(w.Value));
			return s.ToString();
		}
	}

	public sealed class AnimationState {
		public string name { get; internal set; }
		public float speed { get; set; } = 1;
		public float length { get; internal set; }
		public float time { get; set; }
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; } = WrapMode.Once;
		public int layer { get; set; }
		public float weight { get; set; } = 1;

		internal AnimationState Copy() {
			return (AnimationState)MemberwiseClone();
		}

		// A clip played once stops at its end (or at its start when played backwards); clamped it holds
		// its last frame; looped or ping-ponged it goes on.
		internal void Advance(float dt) {
			time += dt * speed;
			if (wrapMode == WrapMode.ClampForever) {
				time = Mathf.Clamp(time, 0, length);
			} else if (wrapMode == WrapMode.Once && (time >= length || time < 0)) {
				enabled = false;
				time = 0;
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable {
		List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name] {
			get { return states.Find(s => s.name == name); }
		}

		public bool isPlaying { get { return states.Exists(s => s.enabled); } }

		internal void AddClip(string name, float length) {
			states.RemoveAll(s => s.name == name);
			states.Add(new AnimationState { name = name, length = length });
		}

		// Stops the other clips of its layer; a clip already playing goes on without starting over.
		public bool Play(string animation) {
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in states) {
				if (s != state && s.enabled && s.layer == state.layer) {
					s.enabled = false;
					s.time = 0;
				}
			}
			if (!state.enabled) {
				state.time = 0;
				state.enabled = true;
			}
			return true;
		}

		public void Stop() {
			foreach (AnimationState s in states) {
				s.enabled = false;
				s.time = 0;
			}
		}

		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		internal override void Copied() {
			states = states.ConvertAll(s => s.Copy());
		}

		internal override void Tick(float dt) {
			foreach (AnimationState s in states) if (s.enabled) s.Advance(dt);
		}

		internal override string Describe() {
			StringBuilder sb = new StringBuilder("Animation");
			sb.Append(enabled ? " enabled" : " disabled");
			List<string> playing = new List<string>();
			foreach (AnimationState s in states) if (s.enabled) playing.Add(s.name + "@" + Host.F(s.time));
			sb.Append(playing.Count > 0 ? " playing=" + string.Join(",", playing) : " stopped");
			sb.Append(" clips=").Append(string.Join(",", states.ConvertAll(s => s.name)));
			return sb.ToString();
		}
	}
}
