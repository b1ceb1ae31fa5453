// Not Unity's: the host that plays Unity's part (scene, prefabs, frames, coroutines, messages) for example/ and tests/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Host {
	public struct Draw { public Texture texture; public Rect rect; public float alpha; }
	public static List<string> Output = new();
	public static List<Draw> Drawn = new();
	internal static List<GameObject> roots = new();
	internal static List<Coroutine> co = new();
	internal static List<(Object o, float t)> doomed = new();
	internal static bool woke;
	internal static int frame;
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static readonly Dictionary<(Type, string, int), MethodInfo> methods = new();

	public static void Print(string line) { Console.WriteLine(line); Output.Add(line); }
	// Takes a root object (and its children) out of the scene.
	public static void KeepAsPrefab(GameObject go) => roots.Remove(go);
	public static void Wake() {
		woke = true;
		foreach (var b in Behaviours(Objects())) Call(b, "Awake");
	}
	public static void Touch(float x, float y, bool pressed) { Input.x = x; Input.y = y; Input.now = pressed; }
	public static void SetFolders(string streamingAssets, string persistentData) {
		Application.streamingAssetsPath = streamingAssets;
		Application.persistentDataPath = persistentData;
		PlayerPrefs.Load();
	}
	public static void Reset() {
		roots.Clear(); co.Clear(); doomed.Clear(); Output.Clear(); Drawn.Clear(); PlayerPrefs.prefs.Clear(); Physics.touching.Clear();
		woke = false;
		frame = 0;
		Time.time = Time.deltaTime = 0;
		Time.timeScale = 1;
		Input.x = Input.y = 0;
		Input.now = Input.was = Input.down = Input.up = false;
		GUI.skin = null;
		GUIUtility.hotControl = 0;
		Physics.gravity = new(0, -9.81f, 0);
		Social.Active = null;
	}
	public static IEnumerable<GameObject> Objects() => roots.ToList().SelectMany(Tree);
	static IEnumerable<GameObject> Tree(GameObject g) => g.transform.kids.SelectMany(k => Tree(k.gameObject)).Prepend(g);
	static List<MonoBehaviour> Behaviours(IEnumerable<GameObject> gs) => gs.SelectMany(g => g.comps).OfType<MonoBehaviour>().ToList();

	public static void Frame(float dt) {
		frame++;
		Time.deltaTime = dt * Time.timeScale;
		Time.time += Time.deltaTime;
		Input.down = Input.now && !Input.was;
		Input.up = !Input.now && Input.was;
		Input.was = Input.now;
		Drawn.Clear();
		GUI.used = false;
		GUI.controls = 0;
		GUI.color = Color.white;
		var all = Objects().SelectMany(g => g.comps).ToList();
		var mbs = all.OfType<MonoBehaviour>().ToList();
		foreach (var b in mbs) if (!b.started && On(b)) { b.started = true; Call(b, "Start"); }
		Each(mbs, "Update");
		Resume();
		Physics.Triggers(all.OfType<Collider>());
		Each(mbs, "LateUpdate");
		foreach (var r in all.OfType<Renderer>()) if (r.enabled && r.gameObject.activeInHierarchy) Each(Behaviours(new[] { r.gameObject }), "OnWillRenderObject");
		Each(mbs, "OnRenderObject");
		// OnGUI is called once a frame here, while Unity calls it once for each GUI event, layout
		// and repaint included.
		Each(mbs, "OnGUI");
		if (Input.up) GUIUtility.hotControl = 0;
		float now = Time.time + 1e-4f;
		var due = doomed.FindAll(d => d.t <= now);
		doomed.RemoveAll(d => d.t <= now);
		due.ForEach(d => Kill(d.o));
	}
	static bool On(MonoBehaviour b) => !b.dead && b.enabled && b.gameObject.activeInHierarchy;
	static void Each(List<MonoBehaviour> mbs, string m) { foreach (var b in mbs) if (b.started && On(b)) Call(b, m); }

	// Each waiting coroutine that is due runs once; one that waits on a coroutine finished in this pass runs in it too.
	static void Resume() {
		var ran = new HashSet<Coroutine>();
		for (bool again = true; again;) {
			again = false;
			foreach (var c in co.ToList()) if (!c.done && c.Ready && ran.Add(c)) { c.Step(); again = true; }
		}
		co.RemoveAll(c => c.done);
	}
	// Ends the coroutines of destroyed or inactive objects.
	internal static void Prune() { foreach (var c in co) if (c.owner.dead || !c.owner.gameObject.activeInHierarchy) c.done = true; }

	/// <summary>
	/// Unlike Unity, the destroyed behaviours get no OnDisable or OnDestroy message; they are only
	/// marked dead, which makes them compare equal to null.
	/// </summary>
	static void Kill(Object o) {
		if (o is GameObject g) {
			Transform t = g.transform;
			if (t.p != null) t.p.kids.Remove(t); else roots.Remove(g);
			foreach (var x in Tree(g).ToList()) { x.dead = true; x.comps.ForEach(c => c.dead = true); }
		} else if (o is Component c) {
			c.gameObject.comps.Remove(c);
			c.dead = true;
		}
		Prune();
	}

	internal static bool InScene(GameObject g) {
		Transform t = g.transform;
		while (t.p != null) t = t.p;
		return roots.Contains(t.gameObject);
	}

	// The method of that name and parameter count, private ones and base classes' included.
	internal static MethodInfo Method(Type type, string name, int args) {
		if (methods.TryGetValue((type, name, args), out var m)) return m;
		for (var t = type; m == null && t != null; t = t.BaseType)
			m = t.GetMethods(All).FirstOrDefault(i => i.Name == name && i.GetParameters().Length == args);
		return methods[(type, name, args)] = m;
	}
	internal static object Invoke(MonoBehaviour b, MethodInfo m, object[] args) => m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
	// Calls the method if there is one; an IEnumerator result runs as a coroutine.
	internal static void Call(MonoBehaviour b, string name, params object[] args) {
		var m = Method(b.GetType(), name, args.Length);
		if (m != null && Invoke(b, m, args) is IEnumerator e) b.StartCoroutine(e);
	}
	internal static void Send(GameObject g, string name, params object[] args) {
		foreach (var b in Behaviours(new[] { g })) Call(b, name, args);
	}

	// Copies the object with its children and components; references inside the copied hierarchy go to the copies.
	internal static Object Copy(Object original, Vector3 position, Quaternion rotation) {
		var map = new Dictionary<Object, Object>();
		GameObject g = Copy((original as Component)?.gameObject ?? (GameObject)original, null, map);
		// Unity copies through serialization, but here every field is copied as it stands. Only
		// references held directly or in arrays are sent to the copies, so a List or other
		// collection stays shared with the original.
		foreach (var k in map.Values.OfType<Component>())
			for (var t = k.GetType(); t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(All)) {
					object v = f.GetValue(k);
					if (v is Object x && map.TryGetValue(x, out var n)) f.SetValue(k, n);
					else if (v is Object[] a) {
						a = (Object[])a.Clone();
						for (int i = 0; i < a.Length; i++) if (a[i] is Object e && map.TryGetValue(e, out n)) a[i] = n;
						f.SetValue(k, a);
					}
				}
		g.name += "(Clone)";
		g.transform.lp = position;
		g.transform.lr = rotation;
		roots.Add(g);
		if (woke) foreach (var b in Behaviours(Tree(g))) Call(b, "Awake");
		return map[original];
	}
	static GameObject Copy(GameObject o, Transform parent, Dictionary<Object, Object> map) {
		var g = (GameObject)(map[o] = o.Clone());
		g.comps = o.comps.Select(c => { var k = (Component)(map[c] = c.Clone()); k.started = false; return k; }).ToList();
		Transform t = g.transform = (Transform)map[o.transform];
		t.p = parent;
		t.kids = o.transform.kids.Select(k => Copy(k.gameObject, t, map).transform).ToList();
		return g;
	}
}
