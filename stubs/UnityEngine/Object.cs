// Stand-in for the game engine's object model (UnityEngine): Object, GameObject, Component,
// Transform, Behaviour and MonoBehaviour, with the engine's life cycle driven by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class Object {
		static int nextId;
		readonly int id = ++nextId;
		string objName = "";
		internal bool dead;

		public virtual string name { get => objName; set => objName = value; }
		public int GetInstanceID() => id;
		public override string ToString() => name;

		public static implicit operator bool(Object o) => !(o is null) && !o.dead;
		public static bool operator ==(Object a, Object b) {
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && !this);
		public override int GetHashCode() => id;

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject source = original is Component c ? c.gameObject : (GameObject)original;
			return Cloner.Clone(source, original, position, rotation);
		}

		public static void Destroy(Object obj) {
			if (obj) Host.destroyQueue.Add(obj);
		}

		public static void DestroyImmediate(Object obj) {
			if (obj) Host.Kill(obj);
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool asset;
		bool active = true;
		/// <summary>
		/// This stub accepts any string as a tag, unlike Unity, which throws for a tag not defined
		/// in the project.
		/// </summary>
		public string tag = "Untagged";

		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			transform.go = this;
			components.Add(transform);
			asset = Host.assetDepth > 0;
			if (!asset) Host.scene.Add(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && !dead && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		internal bool live => !asset && activeInHierarchy;

		public void SetActive(bool value) {
			if (value == active) return;
			if (!value) {
				foreach (MonoBehaviour b in LiveBehavioursInChildren()) b.Disable();
				active = false;
			} else {
				active = true;
				Host.Wake(this);
			}
		}

		internal List<MonoBehaviour> LiveBehavioursInChildren() {
			var list = new List<MonoBehaviour>();
			if (!live) return list;
			foreach (Component c in components) if (c is MonoBehaviour b && b.enabled) list.Add(b);
			foreach (Transform t in transform.children) list.AddRange(t.gameObject.LiveBehavioursInChildren());
			return list;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type) {
			// An object holds one renderer only: a second one is refused.
			if (typeof(Renderer).IsAssignableFrom(type) && GetComponent(typeof(Renderer))) return null;
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			Cloner.SerializerDefaults(c);
			components.Add(c);
			if (Host.wakeDepth == 0) Host.Wake(this);
			return c;
		}

		public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.dead);
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

		public Component[] GetComponentsInChildren(Type type) {
			var list = new List<Component>();
			Collect(type, list);
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>() where T : Component => GetComponentsInChildren(typeof(T)).Cast<T>().ToArray();

		void Collect(Type type, List<Component> list) {
			if (!activeInHierarchy && !asset) return;
			list.AddRange(components.Where(c => type.IsInstanceOfType(c) && !c.dead));
			foreach (Transform t in transform.children) t.gameObject.Collect(type, list);
		}

		public static GameObject Find(string name) => Host.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

		public bool CompareTag(string t) => tag == t;

		/// <summary>Calls the named method, private ones included, on every behaviour of this object.</summary>
		public void SendMessage(string methodName, object value = null) {
			foreach (Component c in components.ToArray()) {
				if (!(c is MonoBehaviour)) continue;
				MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				// A name that no behaviour has is skipped silently in this stub, while Unity logs
				// an error that the message had no receiver.
				if (m != null) m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
			}
		}

		public Renderer renderer => GetComponent<Renderer>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Collider collider => GetComponent<Collider>();
	}

	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }

		public Renderer renderer => go.renderer;
		public Rigidbody rigidbody => go.rigidbody;
		public Collider collider => go.collider;

		public Component GetComponent(Type type) => go.GetComponent(type);
		public T GetComponent<T>() where T : Component => go.GetComponent<T>();
		public Component[] GetComponentsInChildren(Type type) => go.GetComponentsInChildren(type);
		public T[] GetComponentsInChildren<T>() where T : Component => go.GetComponentsInChildren<T>();
		public bool CompareTag(string t) => go.CompareTag(t);
		public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
	}

	public class Behaviour : Component {
		/// <summary>
		/// In this stub setting enabled is a plain field write, so no OnEnable or OnDisable runs,
		/// unlike Unity.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		internal readonly List<Routine> routines = new List<Routine>();

		internal class Routine {
			public IEnumerator body;
			public int frame;
			public float until;
			public AsyncOperation op;
		}

		public Coroutine StartCoroutine(IEnumerator routine) {
			var r = new Routine { body = routine };
			if (Advance(r)) routines.Add(r);
			return new Coroutine();
		}

		public void StopAllCoroutines() => routines.Clear();

		/// <summary>Runs the body to its next yield and records what it waits for; false when it ends.</summary>
		internal static bool Advance(Routine r) {
			if (!r.body.MoveNext()) return false;
			r.frame = Time.frameCount + 1;
			r.until = 0;
			r.op = null;
			if (r.body.Current is WaitForSeconds w) r.until = Time.time + w.seconds;
			else if (r.body.Current is AsyncOperation op) r.op = op;
			return true;
		}

		internal void StepRoutines() {
			foreach (Routine r in routines.ToArray()) {
				if (!go.live || dead) return;
				if (!routines.Contains(r)) continue;
				if (Time.frameCount < r.frame || Time.time < r.until || (r.op != null && !r.op.isDone)) continue;
				if (!Advance(r)) routines.Remove(r);
			}
		}

		internal void Disable() {
			routines.Clear();
			Host.Call(this, "OnDisable");
		}
	}

	public sealed class Coroutine { }

	public class Transform : Component {
		Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get => parentT;
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				parentT?.children.Remove(this);
				parentT = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		internal void SetParentLocal(Transform p) {
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
		}

		Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

		public Vector3 position {
			get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
			set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
		}

		public Quaternion rotation {
			get => parentT == null ? localRotation : parentT.rotation * localRotation;
			set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 TransformDirection(float x, float y, float z) => rotation * new Vector3(x, y, z);
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

		public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);

		public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
	}

	/// <summary>Copies a GameObject hierarchy as the engine's Instantiate does.</summary>
	static class Cloner {
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(GameObject source, Object original, Vector3 position, Quaternion rotation) {
			var map = new Dictionary<Object, Object>();
			GameObject copy;
			Host.wakeDepth++;
			int assets = Host.assetDepth;
			Host.assetDepth = 0;
			try {
				copy = CopyTree(source, null, map);
				foreach (var pair in map.ToArray())
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			} finally {
				Host.assetDepth = assets;
				Host.wakeDepth--;
			}
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			if (Host.wakeDepth == 0) Host.Wake(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			var dst = new GameObject(src.name) { tag = src.tag };
			if (!src.activeSelf) dst.SetActive(false);
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.SetParentLocal(parent);
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components) {
				if (c is Transform || c.dead) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = dst;
				dst.components.Add(n);
				map[c] = n;
			}
			foreach (Transform t in src.transform.children.ToArray()) CopyTree(t.gameObject, dst.transform, map);
			return dst;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map) {
			for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(Component); t = t.BaseType) {
				if (t == typeof(MonoBehaviour)) continue;
				bool engine = t.Namespace == "UnityEngine";
				foreach (FieldInfo f in t.GetFields(All)) {
					if (f.IsInitOnly || !(engine || Serialized(f))) continue;
					f.SetValue(dst, Map(f.GetValue(src), map));
				}
			}
		}

		static bool Serialized(FieldInfo f) => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized;

		static object Map(object v, Dictionary<Object, Object> map) {
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (v is Array a) {
				var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Map(a.GetValue(i), map), i);
				return n;
			}
			if (v != null && v.GetType().IsClass && v.GetType().IsSerializable && !(v is string)) {
				object n = Activator.CreateInstance(v.GetType(), true);
				CopyFields(v, n, map);
				return n;
			}
			return v;
		}

		/// <summary>Gives null public arrays an empty array and null strings "", as the serializer does.</summary>
		internal static void SerializerDefaults(Component c) {
			if (c.GetType().Namespace == "UnityEngine") return;
			// Only public fields are filled in this stub; Unity also fills private fields marked
			// SerializeField.
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
				if (f.IsNotSerialized || f.GetValue(c) != null) continue;
				if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType == typeof(string)) f.SetValue(c, "");
			}
		}
	}
}
