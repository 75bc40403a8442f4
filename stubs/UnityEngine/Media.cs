// Stand-in for Unity 4.x's media and rendering types: Animation/AnimationState/AnimationClip,
// Animator, AudioClip/AudioSource/AudioSettings, Camera (projection maths), Renderer/MeshRenderer,
// Material, Shader, Font, ParticleSystem, GUI/GUIStyle.
// Nothing is drawn or heard: these keep their values. Clips are empty (length 0), so a one-shot
// sound or animation ends as soon as it starts; a looping one plays until stopped.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Motion : Object
	{
	}

	public sealed class AnimationClip : Motion
	{
		public float length { get; set; }
	}

	public class TrackedReference
	{
	}

	public sealed class AnimationState : TrackedReference
	{
		internal bool m_Playing;
		internal float m_StartTime;

		public AnimationState() { speed = 1f; }

		public string name { get; set; }
		public AnimationClip clip { get; set; }
		public float speed { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return (object)clip == null ? 0f : clip.length; } }

		internal bool IsPlaying(WrapMode fallback)
		{
			if (!m_Playing) return false;
			WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : fallback;
			if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return true;
			return (Time.time - m_StartTime) * Math.Abs(speed) < length;
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }

		// States are made on demand (there are no clip assets here).
		public AnimationState this[string name]
		{
			// An unknown name makes and keeps a new state in this stub, where Unity's indexer
			// returns null.
			get
			{
				foreach (AnimationState s in m_States)
					if (s.name == name) return s;
				AnimationState state = new AnimationState();
				state.name = name;
				if ((object)clip != null && clip.name == name) state.clip = clip;
				m_States.Add(state);
				return state;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_States)
					if (s.IsPlaying(wrapMode)) return true;
				return false;
			}
		}

		public bool Play()
		{
			if ((object)clip == null) return false;
			return Play(clip.name);
		}

		public bool Play(string animation)
		{
			Stop();
			AnimationState state = this[animation];
			state.m_Playing = true;
			state.m_StartTime = Time.time;
			// Always true here, even when the state has no clip; Unity returns false when no
			// animation of that name exists.
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States) s.m_Playing = false;
		}

		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
	}

	public sealed class Animator : Behaviour
	{
		public string playingState { get; private set; }

		public void Play(string stateName) { playingState = stateName; }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		bool m_Paused;
		float m_StartTime;

		public AudioSource() { volume = 1f; }

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; }
		public float time { get; set; }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Paused || (object)clip == null) return false;
				return loop || Time.time - m_StartTime + time < clip.length;
			}
		}

		public void Play()
		{
			if (!m_Paused) time = 0f;
			m_Playing = true;
			m_Paused = false;
			m_StartTime = Time.time;
		}
		public void Stop() { m_Playing = false; m_Paused = false; time = 0f; }
		public void Pause() { if (m_Playing) m_Paused = true; }
		public void PlayOneShot(AudioClip clip) { }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioSettings
	{
		public static double dspTime { get { return Time.realtimeSinceStartup; } }
	}

	public sealed class Camera : Behaviour
	{
		public Camera()
		{
			fieldOfView = 60f;
			nearClipPlane = 0.3f;
			farClipPlane = 1000f;
			orthographicSize = 5f;
			cullingMask = -1;
			rect = new Rect(0f, 0f, 1f, 1f);
		}

		public float fieldOfView { get; set; }
		public float nearClipPlane { get; set; }
		public float farClipPlane { get; set; }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; }
		public int cullingMask { get; set; }
		public Rect rect { get; set; }

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		public float aspect { get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } }

		float HalfHeightAt(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeightAt(local.z);
			if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeightAt(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(position.x * r.width + r.x, position.y * r.height + r.y, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic) return new Ray(near, transform.forward);
			return new Ray(transform.position, near - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	public class Renderer : Component
	{
		Material m_SharedMaterial;
		bool m_Instanced;

		public Renderer() { enabled = true; }

		public bool enabled { get; set; }

		// Like Unity, the first read makes this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!m_Instanced)
				{
					m_SharedMaterial = (object)m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material(Shader.Find("Diffuse"));
					m_Instanced = true;
				}
				return m_SharedMaterial;
			}
			set { m_SharedMaterial = value; m_Instanced = true; }
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Every name gives a new shader in this stub, while Unity returns null when no shader of
		/// that name is found.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}

	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			mainTexture = source.mainTexture;
			name = source.name;
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
	}

	public struct CharacterInfo
	{
		public Rect uv;
		public Rect vert;
		public float width;
	}

	// A font without glyphs: GetCharacterInfo finds none.
	public sealed class Font : Object
	{
		public Material material { get; set; }

		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { info = new CharacterInfo(); return false; }
	}

	public sealed class ParticleSystem : Component
	{
		bool m_Playing;
		bool m_Paused;

		public ParticleSystem()
		{
			startColor = Color.white;
			startLifetime = 5f;
			startSize = 1f;
			maxParticles = 1000;
		}

		public Color startColor { get; set; }
		public float startLifetime { get; set; }
		public float startSize { get; set; }
		public int maxParticles { get; set; }

		public bool isPlaying { get { return m_Playing && !m_Paused; } }

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { p.m_Playing = true; p.m_Paused = false; } }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { p.m_Playing = false; p.m_Paused = false; } }
		public void Pause() { foreach (ParticleSystem p in Systems(true)) if (p.m_Playing) p.m_Paused = true; }
		public void Clear() { }
	}

	public sealed class GUI
	{
		static Color s_Color = Color.white;

		public static Color color { get { return s_Color; } set { s_Color = value; } }

		// Nothing is drawn.
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
		public static string TextArea(Rect position, string text) { return text; }
	}

	public sealed class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public sealed class GUIStyle
	{
		public GUIStyle()
		{
			normal = new GUIStyleState();
			name = "";
		}

		public GUIStyle(GUIStyle other)
		{
			normal = new GUIStyleState();
			normal.textColor = other.normal.textColor;
			name = other.name;
			wordWrap = other.wordWrap;
			fontSize = other.fontSize;
			alignment = other.alignment;
		}

		// Unity looks the name up in the current GUISkin; here every name gives a plain style of that name.
		public static implicit operator GUIStyle(string str)
		{
			GUIStyle style = new GUIStyle();
			style.name = str;
			return style;
		}

		public string name { get; set; }
		public GUIStyleState normal { get; set; }
		public bool wordWrap { get; set; }
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
	}
}
