// Stand-in for the Unity engine's rendering types (Sprite, Texture, Material, Shader, renderers, Camera, Animator, curves, gradients,
// particles, layers): nothing is drawn; values are kept, curves and gradients evaluate, the camera maps screen and world points
// with orthographic math, particle systems stop playing after their duration in engine time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Bounds bounds { get { return new Bounds((rect.size * 0.5f - pivot) / pixelsPerUnit, rect.size / pixelsPerUnit); } }
		/// <summary>pivot is given relative to the rect (0..1), as in Unity; the sprite keeps it in pixels.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0)
		{
			// The extrude argument is ignored here, since no mesh is built; Unity uses it to pad
			// the mesh it generates around the sprite.
			return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit };
		}
		/// <summary>A blank sprite of the given pixel size, the stand-in for art the project does not ship.</summary>
		internal static Sprite Blank(string name, int width = 100, int height = 100)
		{
			Sprite s = Create(new Texture2D(width, height) { name = name }, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
			s.name = name;
			return s;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		public static int PropertyToID(string name)
		{
			lock (ids)
			{
				int id;
				if (!ids.TryGetValue(name, out id)) { ids[name] = id = ids.Count + 1; }
				return id;
			}
		}
		/// <summary>
		/// This stub gives a new Shader for any name, even one that does not exist; Unity returns
		/// null when no shader of that name is found.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	/// <summary>Keeps its properties by id; a copy made with new Material(source) starts with the source's values.</summary>
	public class Material : Object
	{
		readonly Dictionary<int, object> values = new Dictionary<int, object>();
		readonly Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>(), scales = new Dictionary<int, Vector2>();
		public Material(Shader shader) { this.shader = shader; }
		// A material asset read from its file.
		Material() { }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			values = new Dictionary<int, object>(source.values);
			offsets = new Dictionary<int, Vector2>(source.offsets);
			scales = new Dictionary<int, Vector2>(source.scales);
		}
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		T Get<T>(int id, T fallback) { object v; return values.TryGetValue(id, out v) && v is T t ? t : fallback; }
		/// <summary>
		/// This is true only for properties set on this material (or copied from its source); Unity
		/// answers from the shader's declared properties, whether or not they were set.
		/// </summary>
		public bool HasProperty(string name) { return values.ContainsKey(Shader.PropertyToID(name)); }
		public void SetColor(string name, Color value) { values[Shader.PropertyToID(name)] = value; }
		public void SetColor(int id, Color value) { values[id] = value; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int id) { return Get(id, Color.white); }
		public void SetFloat(string name, float value) { values[Shader.PropertyToID(name)] = value; }
		public void SetFloat(int id, float value) { values[id] = value; }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public float GetFloat(int id) { return Get(id, 0f); }
		public void SetTexture(string name, Texture value) { values[Shader.PropertyToID(name)] = value; }
		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
		public Texture GetTexture(int id) { return Get<Texture>(id, null); }
		public void SetTextureOffset(string name, Vector2 value) { SetTextureOffset(Shader.PropertyToID(name), value); }
		public void SetTextureOffset(int id, Vector2 value) { offsets[id] = value; }
		public Vector2 GetTextureOffset(string name) { Vector2 v; return offsets.TryGetValue(Shader.PropertyToID(name), out v) ? v : Vector2.zero; }
		public void SetTextureScale(string name, Vector2 value) { SetTextureScale(Shader.PropertyToID(name), value); }
		public void SetTextureScale(int id, Vector2 value) { scales[id] = value; }
		public Vector2 GetTextureScale(string name) { Vector2 v; return scales.TryGetValue(Shader.PropertyToID(name), out v) ? v : Vector2.one; }
	}

	/// <summary>material gives this renderer's own copy of sharedMaterial, made on first use, as in Unity.</summary>
	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		Material[] instances;
		public bool enabled { get; set; } = true;
		/// <summary>
		/// Unity's isVisible is true only when some camera renders the object; here it is true
		/// whenever the renderer is enabled and its object is active.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public string sortingLayerName { get; set; } = "Default";
		/// <summary>
		/// In this stub sortingLayerID and sortingLayerName are independent values; in Unity,
		/// setting one updates the other.
		/// </summary>
		public int sortingLayerID { get; set; }
		public int sortingOrder { get; set; }
		/// <summary>
		/// This is a zero-size box at the transform's position; Unity computes the box from the
		/// rendered geometry.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Material sharedMaterial { get { return shared.FirstOrDefault(); } set { sharedMaterials = new[] { value }; } }
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); instances = null; } }
		public Material material { get { return materials.FirstOrDefault(); } set { sharedMaterial = value; instances = (Material[])shared.Clone(); } }
		public Material[] materials
		{
			get { return instances ?? (instances = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray()); }
			set { shared = (Material[])value.Clone(); instances = (Material[])shared.Clone(); }
		}
	}

	public enum SpriteDrawMode { Simple, Sliced, Tiled }

	public class SpriteRenderer : Renderer
	{
		Vector2? sizeValue;
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public SpriteDrawMode drawMode { get; set; }
		public Vector2 size { get { return sizeValue ?? (sprite != null ? (Vector2)sprite.bounds.size : Vector2.one); } set { sizeValue = value; } }
		/// <summary>
		/// This box is centred on the transform's position and scaled by lossyScale, with the
		/// sprite's pivot and the object's rotation ignored; Unity's box follows the pivot offset
		/// and the rotated sprite.
		/// </summary>
		public override Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale)); } }
	}

	public class MeshRenderer : Renderer { }

	public class SpriteMask : Renderer
	{
		public Sprite sprite { get; set; }
		public float alphaCutoff { get; set; } = 0.2f;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];
		public int positionCount { get { return positions.Length; } set { Array.Resize(ref positions, value); } }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition(int index) { return positions[index]; }
		public void SetPositions(Vector3[] values) { Array.Copy(values, positions, Math.Min(values.Length, positions.Length)); }
		public bool useWorldSpace { get; set; } = true;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public bool autodestruct { get; set; }
		public bool emitting { get; set; } = true;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Gradient colorGradient { get; set; } = new Gradient();
		public void Clear() { }
	}

	/// <summary>Screen and viewport points map to the world through an orthographic view centred on the camera's position.</summary>
	public class Camera : Behaviour
	{
		public static Camera main { get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); } }
		public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>(); } }
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = Color.black;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
		public float aspect { get { return (float)pixelWidth / Mathf.Max(1, pixelHeight); } }

		// An orthographic view along the camera's own axes: a camera turned about its up axis sees the world mirrored.
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			// The orthographic mapping is used even when orthographic is false; Unity projects in
			// perspective for such cameras.
			return transform.TransformPoint(new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z));
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 l = transform.InverseTransformPoint(w);
			return new Vector3(l.x / (2f * orthographicSize * aspect) + 0.5f, l.y / (2f * orthographicSize) + 0.5f, l.z);
		}
		/// <summary>
		/// Only rect.width and rect.height are used, so a camera whose rect does not start at 0,0
		/// maps screen points as if it did; Unity measures from the camera's pixel rect origin.
		/// </summary>
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public float frameRate { get; set; } = 60f;
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		internal string stateName;
		internal float start;
		public float length { get; internal set; }
		public float speed { get { return 1f; } }
		public int shortNameHash { get { return Animator.StringToHash(stateName ?? ""); } }
		public int fullPathHash { get { return shortNameHash; } }
		/// <summary>
		/// Elapsed Time.time is used directly, so Animator.speed does not change normalizedTime
		/// here as it does in Unity.
		/// </summary>
		public float normalizedTime { get { return length > 0 ? (Time.time - start) / length : 1f; } }
		public bool IsName(string name) { return stateName == name; }
	}

	/// <summary>Keeps parameters and the state named by Play; a state's length is its clip's length in the controller, when it has one.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		AnimatorStateInfo state;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public bool isInitialized { get { return gameObject.activeInHierarchy; } }
		public bool keepAnimatorControllerStateOnDisable { get; set; }

		public static int StringToHash(string name) { return Shader.PropertyToID("anim:" + name); }
		/// <summary>
		/// A trigger stays true until ResetTrigger or Rebind; Unity clears a trigger when a
		/// transition consumes it.
		/// </summary>
		public void SetTrigger(string name) { parameters[StringToHash(name)] = true; }
		public void ResetTrigger(string name) { parameters[StringToHash(name)] = false; }
		public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { object v; return parameters.TryGetValue(id, out v) && v is bool b && b; }
		public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { object v; return parameters.TryGetValue(id, out v) && v is float f ? f : 0f; }
		public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { object v; return parameters.TryGetValue(id, out v) && v is int i ? i : 0; }
		/// <summary>
		/// The layer and normalizedTime arguments are ignored; the state always starts at the
		/// current Time.time.
		/// </summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			AnimationClip clip = runtimeAnimatorController?.animationClips.FirstOrDefault(c => c != null && c.name == stateName);
			state = new AnimatorStateInfo { stateName = stateName, start = Time.time, length = clip?.length ?? 0f };
		}
		/// <summary>
		/// The switch happens at once with no blend, which matches IsInTransition always giving
		/// false.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1) { Play(stateName, layer); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return state; }
		public bool IsInTransition(int layerIndex) { return false; }
		public void Rebind() { parameters.Clear(); state = new AnimatorStateInfo(); }
		/// <summary>
		/// This does nothing; Unity advances the animator by deltaTime.
		/// </summary>
		public void Update(float deltaTime) { }
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	/// <summary>Evaluates as Unity does between keys: cubic Hermite with the keys' tangents, clamped outside the keys.</summary>
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve() { keys = new Keyframe[0]; }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public int length { get { return keys.Length; } }
		public Keyframe this[int index] { get { return keys[index]; } }
		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
		/// <summary>
		/// A key at a time that already has one is added alongside it; Unity leaves the curve
		/// unchanged and returns -1 in that case.
		/// </summary>
		public int AddKey(Keyframe key)
		{
			keys = keys.Append(key).OrderBy(k => k.time).ToArray();
			return Array.IndexOf(keys, key);
		}
		public float Evaluate(float t)
		{
			if (keys.Length == 0) { return 0f; }
			if (t <= keys[0].time) { return keys[0].value; }
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (t > b.time) { continue; }
				float dt = b.time - a.time;
				if (dt <= 0f) { return b.value; }
				float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
				if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) { return a.value; }
				return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
		public static AnimationCurve Constant(float timeStart, float timeEnd, float value) { return Linear(timeStart, value, timeEnd, value); }
	}

	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}
	public struct GradientAlphaKey
	{
		public float alpha, time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}
	public enum GradientMode { Blend, Fixed }

	[Serializable]
	public class Gradient
	{
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		public GradientMode mode;
		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
		public Color Evaluate(float time)
		{
			Vector4 c = Sample(colorKeys.Select(k => (k.time, (Vector4)k.color)).ToArray(), time);
			return new Color(c.x, c.y, c.z, Sample(alphaKeys.Select(k => (k.time, new Vector4(k.alpha, 0, 0, 0))).ToArray(), time).x);
		}
		Vector4 Sample((float time, Vector4 value)[] keys, float t)
		{
			if (keys.Length == 0) { return Vector4.one; }
			keys = keys.OrderBy(k => k.time).ToArray();
			if (t <= keys[0].time) { return keys[0].value; }
			for (int i = 1; i < keys.Length; i++)
			{
				if (t > keys[i].time) { continue; }
				if (mode == GradientMode.Fixed) { return keys[i].value; }
				float s = (t - keys[i - 1].time) / Mathf.Max(keys[i].time - keys[i - 1].time, 1e-6f);
				return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * s;
			}
			return keys[keys.Length - 1].value;
		}
	}

	/// <summary>Plays for main.duration of engine time (for ever when looping); modules are views on the system's kept values.</summary>
	public class ParticleSystem : Component
	{
		internal bool emissionEnabled = true;
		internal readonly MainModule mainValues = new MainModule();
		bool playing;
		bool paused;
		float started;

		public bool isPlaying { get { return playing && !paused && (mainValues.loop || Time.time < started + mainValues.duration); } }
		public bool isStopped { get { return !isPlaying && !paused; } }
		public bool isPaused { get { return paused; } }
		public float time { get { return playing ? Time.time - started : 0f; } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public MainModule main { get { return mainValues; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			if (!paused) { started = Time.time; }
			playing = true;
			paused = false;
			if (withChildren) { foreach (ParticleSystem p in Children()) { p.Play(false); } }
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
		{
			playing = paused = false;
			if (withChildren) { foreach (ParticleSystem p in Children()) { p.Stop(false); } }
		}
		/// <summary>
		/// withChildren is ignored and only this system pauses; in Unity, true also pauses the
		/// child systems.
		/// </summary>
		public void Pause(bool withChildren = true) { if (playing) { paused = true; } }
		public void Clear(bool withChildren = true) { }
		IEnumerable<ParticleSystem> Children() { return GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this); }

		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }
			public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
		}

		public class MainModule
		{
			public float duration { get; set; } = 5f;
			public bool loop { get; set; } = true;
			public bool playOnAwake { get; set; } = true;
		}
	}
	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	/// <summary>Layer names beyond Unity's built-in ones are given free numbers (8..31) the first time they are named.</summary>
	[Serializable]
	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
		public int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }
		/// <summary>
		/// Unity returns -1 for any name not defined in the project's layer settings; this stub
		/// adds the name instead while fewer than 32 exist.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) { return -1; }
			lock (names)
			{
				int index = names.IndexOf(layerName);
				if (index >= 0) { return index; }
				if (names.Count >= 32) { return -1; }
				names.Add(layerName);
				return names.Count - 1;
			}
		}
		public static string LayerToName(int layer) { lock (names) { return layer >= 0 && layer < names.Count ? names[layer] ?? "" : ""; } }
		public static int GetMask(params string[] layerNames) { return layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | (1 << l)); }
	}

	public struct SortingLayer
	{
		public static int NameToID(string name) { return name == "Default" ? 0 : Shader.PropertyToID("sorting:" + name); }
		/// <summary>
		/// This is always 0 here; Unity returns the layer's position in the sorting layer order.
		/// </summary>
		public static int GetLayerValueFromName(string name) { return 0; }
	}
}

namespace UnityEngine.Rendering
{
	public sealed class SortingGroup : Behaviour
	{
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public int sortingOrder { get; set; }
	}
}
