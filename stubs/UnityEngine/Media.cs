// Stand-in for Unity 4.x's media and rendering types: Animation/AnimationState/AnimationClip,
// Animator, AudioClip/AudioSource/AudioListener/AudioSettings, Camera (projection maths),
// Renderer/MeshRenderer, Material, Shader, Texture, Font, ParticleSystem, GUI/GUIStyle.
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
		public float frameRate { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class TrackedReference
	{
	}

	public sealed class AnimationState : TrackedReference
	{
		internal bool m_Playing;
		internal float m_StartTime;

		public AnimationState() { speed = 1f; weight = 1f; }

		public string name { get; set; }
		public AnimationClip clip { get; set; }
		public bool enabled { get { return m_Playing; } set { m_Playing = value; } }
		public float speed { get; set; }
		public float weight { get; set; }
		public float time { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return (object)clip == null ? 0f : clip.length; } }
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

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
		public bool playAutomatically { get; set; }

		// States are made on demand (there are no clip assets here).
		public AnimationState this[string name] { get { return State(name); } }

		AnimationState State(string name)
		{
			foreach (AnimationState s in m_States)
				if (s.name == name) return s;
			AnimationState state = new AnimationState();
			state.name = name;
			if ((object)clip != null && clip.name == name) state.clip = clip;
			m_States.Add(state);
			return state;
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

		public bool IsPlaying(string name)
		{
			foreach (AnimationState s in m_States)
				if (s.name == name) return s.IsPlaying(wrapMode);
			return false;
		}

		public bool Play()
		{
			if ((object)clip == null) return false;
			return Play(clip.name);
		}

		public bool Play(string animation)
		{
			foreach (AnimationState s in m_States) s.m_Playing = false;
			AnimationState state = State(animation);
			state.m_Playing = true;
			state.m_StartTime = Time.time;
			state.time = 0f;
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Stop()
		{
			foreach (AnimationState s in m_States) s.m_Playing = false;
		}

		public void Stop(string name)
		{
			foreach (AnimationState s in m_States)
				if (s.name == name) s.m_Playing = false;
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_States) { s.time = 0f; s.m_StartTime = Time.time; }
		}

		public void Sample() { }

		public void AddClip(AnimationClip clip, string newName)
		{
			State(newName).clip = clip;
		}

		public AnimationClip GetClip(string name)
		{
			foreach (AnimationState s in m_States)
				if (s.name == name) return s.clip;
			return null;
		}

		public int GetClipCount() { return m_States.Count; }

		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public sealed class Animator : Behaviour
	{
		Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

		public Animator() { speed = 1f; }

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; }
		public string playingState { get; private set; }

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { playingState = stateName; }

		public void SetTrigger(string name) { m_Parameters[name] = true; }
		public void ResetTrigger(string name) { m_Parameters.Remove(name); }
		public void SetBool(string name, bool value) { m_Parameters[name] = value; }
		public bool GetBool(string name) { object v; return m_Parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
		public void SetFloat(string name, float value) { m_Parameters[name] = value; }
		public float GetFloat(string name) { object v; return m_Parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public void SetInteger(string name, int value) { m_Parameters[name] = value; }
		public int GetInteger(string name) { object v; return m_Parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
		public int samples { get; set; }
		public int channels { get; set; }
		public int frequency { get; set; }
		public bool isReadyToPlay { get { return true; } }
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		bool m_Paused;
		float m_StartTime;

		public AudioSource() { volume = 1f; pitch = 1f; playOnAwake = true; }

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; }
		public float pitch { get; set; }
		public float time { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public int priority { get; set; }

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
		public void Play(ulong delay) { Play(); }
		public void Stop() { m_Playing = false; m_Paused = false; time = 0f; }
		public void Pause() { if (m_Playing) m_Paused = true; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioListener : Behaviour
	{
		static float s_Volume = 1f;

		public static float volume { get { return s_Volume; } set { s_Volume = value; } }
		public static bool pause { get; set; }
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
			clearFlags = CameraClearFlags.Skybox;
		}

		public float fieldOfView { get; set; }
		public float nearClipPlane { get; set; }
		public float farClipPlane { get; set; }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; }
		public float depth { get; set; }
		public int cullingMask { get; set; }
		public Rect rect { get; set; }
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; }

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		public float aspect { get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } }

		// The camera with tag "MainCamera" that is enabled on an active object.
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
					if (c.gameObject.CompareTag("MainCamera")) return c;
				return null;
			}
		}
		public static Camera current { get { return null; } }

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> found = new List<Camera>();
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
					if (((Camera)o).enabled) found.Add((Camera)o);
				return found.ToArray();
			}
		}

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
		public bool isVisible { get { return enabled && (object)gameObject != null && gameObject.activeInHierarchy; } }
		public int sortingOrder { get; set; }

		public Material sharedMaterial
		{
			get { return m_SharedMaterial; }
			set { m_SharedMaterial = value; m_Instanced = false; }
		}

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
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}

		public bool isSupported { get { return true; } }
	}

	public class Material : Object
	{
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
		}

		internal override Object InstantiateCopy() { return new Material(this); }

		public Shader shader { get; set; }
		public int renderQueue { get; set; }

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public bool HasProperty(string propertyName)
		{
			return m_Textures.ContainsKey(propertyName) || m_Colors.ContainsKey(propertyName) || m_Floats.ContainsKey(propertyName);
		}
		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; return m_Textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
		public Color GetColor(string propertyName) { Color c; return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float f; return m_Floats.TryGetValue(propertyName, out f) ? f : 0f; }
	}

	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public int size;
		public FontStyle style;
		public bool flipped;
	}

	// A font without glyphs: GetCharacterInfo finds none.
	public sealed class Font : Object
	{
		public Material material { get; set; }
		public bool dynamic { get { return false; } }

		public bool HasCharacter(char c) { return false; }
		public bool GetCharacterInfo(char ch, out CharacterInfo info) { info = new CharacterInfo(); return false; }
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { info = new CharacterInfo(); return false; }
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style) { info = new CharacterInfo(); return false; }
		public void RequestCharactersInTexture(string characters) { }
		public void RequestCharactersInTexture(string characters, int size) { }
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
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
			startSpeed = 5f;
			maxParticles = 1000;
			duration = 5f;
			loop = true;
			playbackSpeed = 1f;
			enableEmission = true;
		}

		public Color startColor { get; set; }
		public float startLifetime { get; set; }
		public float startSize { get; set; }
		public float startSpeed { get; set; }
		public float startDelay { get; set; }
		public int maxParticles { get; set; }
		public float duration { get; set; }
		public bool loop { get; set; }
		public float playbackSpeed { get; set; }
		public float emissionRate { get; set; }
		public bool enableEmission { get; set; }
		public float time { get; set; }
		public int particleCount { get { return 0; } }

		public bool isPlaying { get { return m_Playing && !m_Paused; } }
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !m_Playing; } }

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren) return new ParticleSystem[] { this };
			return GetComponentsInChildren<ParticleSystem>(true);
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { p.m_Playing = true; p.m_Paused = false; } }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { p.m_Playing = false; p.m_Paused = false; } }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) if (p.m_Playing) p.m_Paused = true; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { }
	}

	public sealed class GUI
	{
		static Color s_Color = Color.white;
		static Color s_BackgroundColor = Color.white;
		static Color s_ContentColor = Color.white;

		public static Color color { get { return s_Color; } set { s_Color = value; } }
		public static Color backgroundColor { get { return s_BackgroundColor; } set { s_BackgroundColor = value; } }
		public static Color contentColor { get { return s_ContentColor; } set { s_ContentColor = value; } }
		public static int depth { get; set; }

		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }
		public static string TextArea(Rect position, string text) { return text; }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
	}

	public sealed class GUIStyleState
	{
		public Color textColor { get; set; }
		public Texture2D background { get; set; }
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
			normal.background = other.normal.background;
			name = other.name;
			wordWrap = other.wordWrap;
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
			alignment = other.alignment;
			richText = other.richText;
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
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool richText { get; set; }
	}
}
