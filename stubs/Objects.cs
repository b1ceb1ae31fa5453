// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, coroutines, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object {
	internal bool dead;
	public virtual string name { get; set; }
	internal Object Clone() => (Object)MemberwiseClone();
	static bool Gone(Object o) => o is null || o.dead;
	// A destroyed object compares equal to null.
	public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : ReferenceEquals(a, b);
	public static bool operator !=(Object a, Object b) => !(a == b);
	public override bool Equals(object o) => this == o as Object;
	public override int GetHashCode() => base.GetHashCode();
	public static void Destroy(Object obj, float t = 0) => Host.doomed.Add((obj, Time.time + t));
	public static void DestroyObject(Object obj, float t = 0) => Destroy(obj, t);
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Host.Copy(original, position, rotation);
}

public class GameObject : Object {
	internal List<Component> comps = new();
	public string tag = "Untagged";
	public int layer;
	public Transform transform { get; internal set; }
	public bool activeSelf { get; private set; } = true;
	public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
	public GameObject(string name) {
		this.name = name;
		comps.Add(transform = new Transform { gameObject = this });
		Host.roots.Add(this);
	}
	/// <summary>
	/// Unlike Unity, no OnEnable or OnDisable message is sent, and activating an object does not
	/// wake behaviours that were never awakened. Deactivating only ends coroutines, through
	/// Host.Prune.
	/// </summary>
	public void SetActive(bool value) { activeSelf = value; if (!value) Host.Prune(); }
	public T AddComponent<T>() where T : Component {
		T c = (T)Activator.CreateInstance(typeof(T), true);
		c.gameObject = this;
		comps.Add(c);
		// Unity calls Awake at once only when the object is active. Here it is called on an
		// inactive object too, provided Host.Wake has run and the object is in the scene.
		if (Host.woke && Host.InScene(this) && c is MonoBehaviour b) Host.Call(b, "Awake");
		return c;
	}
	public T GetComponent<T>() where T : Component => comps.OfType<T>().FirstOrDefault();
	public T[] GetComponents<T>() where T : Component => comps.OfType<T>().ToArray();
	/// <summary>
	/// Unity sends nothing to an inactive object and reports an error when no method answers. Here
	/// every behaviour is called whatever its state, and a missing method is passed over silently.
	/// </summary>
	public void SendMessage(string methodName) => Host.Send(this, methodName);
	public void SendMessage(string methodName, object value) => Host.Send(this, methodName, value);
	public Renderer renderer => GetComponent<Renderer>();
	public Collider collider => GetComponent<Collider>();
	public Rigidbody rigidbody => GetComponent<Rigidbody>();
	public Camera camera => GetComponent<Camera>();
	public Animation animation => GetComponent<Animation>();
	// An active object in the scene by name; "a/b" finds a, then b below it.
	public static GameObject Find(string name) {
		string[] s = name.Split('/', 2);
		GameObject g = Host.Objects().FirstOrDefault(o => o.name == s[0] && o.activeInHierarchy);
		return g == null || s.Length == 1 ? g : g.transform.Find(s[1])?.gameObject;
	}
	public static GameObject FindGameObjectWithTag(string tag) => Host.Objects().FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
}

public class Component : Object {
	internal bool started;
	public GameObject gameObject { get; internal set; }
	public Transform transform => gameObject.transform;
	public override string name { get => gameObject.name; set => gameObject.name = value; }
	public string tag { get => gameObject.tag; set => gameObject.tag = value; }
	public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
	public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
	public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
	public Renderer renderer => gameObject.renderer;
	public Collider collider => gameObject.collider;
	public Rigidbody rigidbody => gameObject.rigidbody;
	public Camera camera => gameObject.camera;
	public Animation animation => gameObject.animation;
}

public class Behaviour : Component {
	/// <summary>
	/// Setting enabled calls no OnEnable or OnDisable here, unlike Unity.
	/// </summary>
	public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour {
	public Coroutine StartCoroutine(IEnumerator routine) => Run(routine, null);
	public Coroutine StartCoroutine(string methodName) => Named(methodName, null, false);
	public Coroutine StartCoroutine(string methodName, object value) => Named(methodName, value, true);
	public void StopCoroutine(string methodName) { foreach (Coroutine c in Host.co) if (c.owner == this && c.name == methodName) c.done = true; }
	Coroutine Named(string n, object arg, bool has) {
		var m = Host.Method(GetType(), n, has ? 1 : 0) ?? Host.Method(GetType(), n, has ? 0 : 1);
		return Run((IEnumerator)Host.Invoke(this, m, m.GetParameters().Length == 0 ? null : new[] { arg }), n);
	}
	Coroutine Run(IEnumerator e, string n) {
		var c = new Coroutine { e = e, owner = this, name = n };
		Host.co.Add(c);
		c.Step();
		return c;
	}
}

public class YieldInstruction { }

public class WaitForSeconds : YieldInstruction {
	internal float s;
	public WaitForSeconds(float seconds) => s = seconds;
}

public class Coroutine : YieldInstruction {
	internal IEnumerator e;
	internal MonoBehaviour owner;
	internal string name;
	internal bool done;
	internal int frame;
	internal float until;
	internal Coroutine wait;
	// Runs up to the next yield; a StopCoroutine from inside the routine ends it too.
	internal void Step() {
		if (!e.MoveNext() || done) { done = true; return; }
		frame = Host.frame;
		wait = e.Current as Coroutine;
		until = e.Current is WaitForSeconds w ? Time.time + w.s : 0;
	}
	internal bool Ready => frame < Host.frame && (wait?.done ?? Time.time >= until - 1e-4f);
}

public class AddComponentMenuAttribute : Attribute {
	public AddComponentMenuAttribute(string menuName) { }
}

public class Transform : Component {
	internal Vector3 lp, ls = Vector3.one;
	internal Quaternion lr = Quaternion.identity;
	internal Transform p;
	internal List<Transform> kids = new();
	// A point of this transform's space in world space, and back.
	internal Vector3 World(Vector3 v) { v = lp + lr * Vector3.Scale(ls, v); return p == null ? v : p.World(v); }
	internal Vector3 Local(Vector3 v) {
		if (p != null) v = p.Local(v);
		v = Quaternion.Inverse(lr) * (v - lp);
		return new(v.x / ls.x, v.y / ls.y, v.z / ls.z);
	}
	public Vector3 position { get => World(Vector3.zero); set => lp = p == null ? value : p.Local(value); }
	public Vector3 localPosition { get => lp; set => lp = value; }
	public Quaternion rotation { get => p == null ? lr : p.rotation * lr; set => lr = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
	public Quaternion localRotation { get => lr; set => lr = value; }
	public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
	public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
	public Vector3 localScale { get => ls; set => ls = value; }
	public Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);
	// Keeps the world pose; null makes it a root of the scene.
	public Transform parent { get => p; set {
		Vector3 pos = position, scale = lossyScale;
		Quaternion rot = rotation;
		if (p != null) p.kids.Remove(this); else Host.roots.Remove(gameObject);
		p = value;
		if (p != null) p.kids.Add(this); else Host.roots.Add(gameObject);
		position = pos;
		rotation = rot;
		ls = p == null ? scale : new(scale.x / p.lossyScale.x, scale.y / p.lossyScale.y, scale.z / p.lossyScale.z);
	} }
	public int childCount => kids.Count;
	public Transform GetChild(int index) => kids[index];
	public Transform Find(string name) {
		Transform t = this;
		foreach (string s in name.Split('/')) if ((t = t.kids.Find(k => k.name == s)) == null) return null;
		return t;
	}
	public Transform FindChild(string name) => Find(name);
}
