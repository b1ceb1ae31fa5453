// Stand-in for Unity's services and components: time, screen, prefs, files, input, camera, physics, renderer, audio, GUI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine;

public static class Time {
	public static float time { get; internal set; }
	public static float deltaTime { get; internal set; }
	public static float timeScale { get; set; } = 1;
}

public static class Screen {
	/// <summary>
	/// The size here is fixed at 640 x 1136; Unity reports the real window or screen size.
	/// </summary>
	public static int width => 640;
	public static int height => 1136;
}

public static class PlayerPrefs {
	internal static Dictionary<string, int> prefs = new();
	static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
	public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out int v) ? v : defaultValue;
	public static void SetInt(string key, int value) => prefs[key] = value;
	public static bool HasKey(string key) => prefs.ContainsKey(key);
	/// <summary>
	/// The stub writes a text file of key=value lines in persistentDataPath; Unity keeps prefs in
	/// its own platform store.
	/// </summary>
	public static void Save() => System.IO.File.WriteAllLines(File, prefs.Select(p => p.Key + "=" + p.Value));
	internal static void Load() {
		if (System.IO.File.Exists(File))
			foreach (string line in System.IO.File.ReadAllLines(File)) { int i = line.LastIndexOf('='); prefs[line[..i]] = int.Parse(line[(i + 1)..]); }
	}
}

public static class Application {
	public static string streamingAssetsPath { get; internal set; }
	public static string persistentDataPath { get; internal set; }
}

public static class SystemInfo {
	public static string deviceUniqueIdentifier => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
}

// As a yield it resumes next frame, like a null.
public class WWW {
	public byte[] bytes;
	public WWW(string url) { if (url.StartsWith("file://")) bytes = System.IO.File.ReadAllBytes(url[7..]); }
}

public struct LayerMask {
	/// <summary>
	/// The stub knows only two names, so "UI" gives -1 here, where Unity gives 5.
	/// </summary>
	public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : layerName == "Target" ? 8 : -1;
}

// The touch that Host.Touch sets, as the mouse: pixels from the bottom-left.
public static class Input {
	internal static float x, y;
	internal static bool now, was, down, up;
	internal static Vector2 touch => new(x, y);
	public static Vector3 mousePosition => new(x, Screen.height - y, 0);
	public static bool GetMouseButtonDown(int button) => button == 0 && down;
	public static bool GetMouseButtonUp(int button) => button == 0 && up;
	public static bool GetMouseButton(int button) => button == 0 && was;
}

public class Camera : Behaviour {
	public float fieldOfView = 60;
	public float aspect => (float)Screen.width / Screen.height;
	public static Camera main => Host.Objects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.camera).FirstOrDefault(c => c != null && c.enabled);
	float Tan => MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
	// A pixel's direction in camera space, at depth 1.
	Vector3 Dir(Vector3 s) => new((s.x / Screen.width * 2 - 1) * Tan * aspect, (s.y / Screen.height * 2 - 1) * Tan, 1);
	public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * (Dir(position) * position.z);
	public Ray ScreenPointToRay(Vector3 position) => new(transform.position, transform.rotation * Dir(position));
	public Vector3 WorldToScreenPoint(Vector3 position) {
		Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
		return new((l.x / l.z / Tan / aspect + 1) / 2 * Screen.width, (l.y / l.z / Tan + 1) / 2 * Screen.height, l.z);
	}
}

public static class Physics {
	public static Vector3 gravity = new(0, -9.81f, 0);
	internal static HashSet<(Collider, Collider)> touching = new();
	static List<Collider> Live(IEnumerable<Collider> cs) => cs.Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
	public static bool Raycast(Ray ray, out RaycastHit hitInfo) {
		hitInfo = default;
		foreach (var c in Live(Host.Objects().SelectMany(g => g.comps).OfType<Collider>())) {
			float t = c.Hit(ray);
			if (t >= 0 && (hitInfo.collider == null || t < hitInfo.distance))
				hitInfo = new RaycastHit { collider = c, distance = t };
		}
		return hitInfo.collider != null;
	}
	// A collider on an object with a Rigidbody against a trigger of another object (or the reverse): OnTriggerEnter to both when they start to overlap.
	internal static void Triggers(IEnumerable<Collider> all) {
		var cs = Live(all);
		var now = new HashSet<(Collider, Collider)>();
		foreach (var a in cs.Where(c => c.rigidbody != null))
			foreach (var b in cs) {
				if (a.gameObject == b.gameObject || !a.isTrigger && !b.isTrigger || now.Contains((b, a)) || Gap(a, b) > 0) continue;
				now.Add((a, b));
				if (touching.Contains((a, b)) || touching.Contains((b, a))) continue;
				Host.Send(a.gameObject, "OnTriggerEnter", b);
				Host.Send(b.gameObject, "OnTriggerEnter", a);
			}
		touching = now;
	}
	// Distance between two shapes (world-aligned boxes, spheres), below 0 when they overlap.
	static float Gap(Collider p, Collider q) {
		p.Shape(out var a, out var b, out float r);
		q.Shape(out var c, out var d, out float s);
		return Vector3.Max(Vector3.zero, Vector3.Max(a - d, c - b)).magnitude - r - s;
	}
}

// Boxes are their world-aligned bounds (min..max, radius 0); spheres are a point (min = max) with a radius.
public abstract class Collider : Component {
	public bool enabled { get; set; } = true;
	public bool isTrigger;
	internal abstract void Shape(out Vector3 min, out Vector3 max, out float radius);
	// Distance along the ray to the surface, or -1 (also when the ray starts inside).
	internal float Hit(Ray ray) {
		Shape(out var a, out var b, out float r);
		if (r > 0) {
			Vector3 o = ray.origin - a;
			float m = Vector3.Dot(o, ray.direction), q = m * m - Vector3.Dot(o, o) + r * r;
			return q < 0 ? -1 : -m - MathF.Sqrt(q);
		}
		float t0 = float.MinValue, t1 = float.MaxValue;
		for (int i = 0; i < 3; i++) {
			float o = ray.origin[i], d = ray.direction[i];
			if (d == 0) { if (o < a[i] || o > b[i]) return -1; continue; }
			float u = (a[i] - o) / d, v = (b[i] - o) / d;
			t0 = MathF.Max(t0, MathF.Min(u, v));
			t1 = MathF.Min(t1, MathF.Max(u, v));
		}
		return t0 <= t1 ? t0 : -1;
	}
}

public class BoxCollider : Collider {
	public Vector3 center, size = Vector3.one;
	/// <summary>
	/// A rotated box becomes its world-aligned bounds, which are larger than the box, so overlaps
	/// can be found that Unity's oriented box would not report.
	/// </summary>
	internal override void Shape(out Vector3 min, out Vector3 max, out float radius) {
		min = Vector3.one * float.MaxValue;
		max = -min;
		radius = 0;
		for (int i = 0; i < 8; i++) {
			Vector3 c = transform.World(center + Vector3.Scale(size / 2, new((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)));
			min = Vector3.Min(min, c);
			max = Vector3.Max(max, c);
		}
	}
}

public class SphereCollider : Collider {
	public Vector3 center;
	public float radius = 0.5f;
	internal override void Shape(out Vector3 min, out Vector3 max, out float r) {
		min = max = transform.World(center);
		Vector3 s = transform.lossyScale;
		r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
	}
}

public enum CollisionDetectionMode { Discrete, Continuous }
public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

public class Rigidbody : Component {
	public CollisionDetectionMode collisionDetectionMode;
	public bool useGravity = true;
	public RigidbodyConstraints constraints;
}

public class Renderer : Component {
	public bool enabled { get; set; } = true;
	/// <summary>
	/// Reading material here returns the assigned object itself; Unity gives the renderer its own
	/// copy on the first read.
	/// </summary>
	public Material material { get; set; }
}

public class Material : Object {
	public Color color = Color.white;
	public Shader shader;
	public Texture mainTexture;
	Dictionary<string, float> floats = new();
	public Material(Shader shader) => this.shader = shader;
	public Material(Material source) {
		name = source.name;
		color = source.color;
		shader = source.shader;
		mainTexture = source.mainTexture;
		floats = new(source.floats);
	}
	public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
	public float GetFloat(string propertyName) => floats.GetValueOrDefault(propertyName);
}

public class Shader : Object {
	static readonly Dictionary<string, Shader> found = new();
	/// <summary>
	/// The stub makes a shader for any name, where Unity gives null for a shader it does not have.
	/// </summary>
	public static Shader Find(string name) => found.TryGetValue(name, out var s) ? s : found[name] = new Shader { name = name };
}

public enum TextureWrapMode { Repeat, Clamp }

public class Texture : Object {
	public TextureWrapMode wrapMode;
}

// Like Unity, uv is read and written as a copy.
public class Mesh : Object {
	Vector2[] u = new Vector2[0];
	internal MeshFilter owner;
	public Vector2[] uv { get => (Vector2[])u.Clone(); set => u = (Vector2[])value.Clone(); }
	public Mesh() { }
	internal Mesh(Mesh m) { name = m.name; u = m.uv; }
}

public class MeshFilter : Component {
	Mesh m;
	// Like Unity: the first read gives this filter its own copy, so a change leaves the prefab's and the clones' meshes alone.
	public Mesh mesh { get { if (m != null && m.owner != this) m = new Mesh(m) { owner = this }; return m; } set => m = value; }
}

public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

public class AnimationState {
	public WrapMode wrapMode;
}

public class Animation : Behaviour {
	readonly Dictionary<string, AnimationState> states = new();
	public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState();
	/// <summary>
	/// Play always returns true and plays nothing; Unity returns false when no clip has that name.
	/// </summary>
	public bool Play(string animation) => true;
}

public class AudioClip : Object { }

public class AudioSource : Behaviour {
	float v = 1;
	public AudioClip clip;
	public bool loop;
	public float volume { get => v; set => v = Mathf.Clamp01(value); }
	public void Play() => Host.Print("sound: " + clip.name);
	public void Stop() { }
}

public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

public class GUISkin : Object { }

// The button that a touch is pressed on holds the touch until its release.
public static class GUIUtility {
	public static int hotControl { get; set; }
}

// Rectangles in pixels from the top-left. A button takes the release of the touch inside it, once a frame.
public static class GUI {
	public static GUISkin skin;
	public static Color color = Color.white;
	internal static bool used;
	internal static int controls;
	public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend = true) =>
		Host.Drawn.Add(new Host.Draw { texture = image, rect = position, alpha = color.a });
	public static bool Button(Rect position, string text) {
		controls++;
		if (Input.down && GUIUtility.hotControl == 0 && position.Contains(Input.touch)) GUIUtility.hotControl = controls;
		return !used && Input.up && position.Contains(Input.touch) && (used = true);
	}
	public static bool Button(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); return Button(position, ""); }
}
