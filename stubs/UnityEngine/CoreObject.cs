// Unity engine stand-in: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject - the object model and lifecycle, written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model: every Object gets an increasing instance ID, and once its
	/// destroyed flag is set it compares equal to null and converts to false. Objects that are
	/// neither GameObjects nor Components go into a weakly held list, and FindObjectsOfType
	/// searches that list after the scene. A GameObject keeps its Transform as component 0 and
	/// registers with Scene unless it is built as an asset. Adding, destroying, enabling and
	/// activating report to Lifecycle, which drives the messages.
	/// </summary>
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	public class Object
	{
		static int nextInstanceId = 1;
		readonly int instanceId;
		string objectName = "";
		internal bool destroyed;
		public HideFlags hideFlags;

		public Object()
		{
			instanceId = nextInstanceId++;
			if (!(this is GameObject) && !(this is Component)) TrackAsset(this);
		}

		// the assets in memory (textures, materials, meshes, sounds...), which FindObjectsOfType finds as Unity does: weakly held,
		// so an asset nothing references any more is gone, as after Resources.UnloadUnusedAssets
		static readonly List<WeakReference<Object>> assets = new List<WeakReference<Object>>();
		static int assetsPruneAt = 1024;
		static void TrackAsset(Object asset)
		{
			lock (assets)
			{
				if (assets.Count >= assetsPruneAt)
				{
					assets.RemoveAll(w => !w.TryGetTarget(out Object o) || o.destroyed);
					assetsPruneAt = Math.Max(1024, assets.Count * 2);
				}
				assets.Add(new WeakReference<Object>(asset));
			}
		}
		static IEnumerable<Object> LoadedAssets(Type type)
		{
			if (typeof(Component).IsAssignableFrom(type) || typeof(GameObject).IsAssignableFrom(type)) return Enumerable.Empty<Object>();
			List<Object> found = new List<Object>();
			lock (assets)
				foreach (WeakReference<Object> w in assets)
					if (w.TryGetTarget(out Object o) && !o.destroyed && type.IsInstanceOfType(o)) found.Add(o);
			return found;
		}
		internal static void ResetAssets() { lock (assets) assets.Clear(); }

		public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }
		public int GetInstanceID() { return instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && destroyed); }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (IsNull(a) && IsNull(b)) return true;
			return false;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (obj is GameObject || obj is Component) Scene.ScheduleDestroy(obj, Time.time + t);
			else obj.destroyed = true;
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored in this stub, so assets are destroyed either way; Unity
		/// refuses to destroy an asset with an error unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			if (obj is GameObject go) go.DestroyNow();
			else if (obj is Component c) c.gameObject.RemoveComponentNow(c);
			else obj.destroyed = true;
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		// an array of the type asked for, as Unity makes it, so callers may cast it
		public static Object[] FindObjectsOfType(Type type) { return TypedArray(type, Scene.Find(type, false).Concat(LoadedAssets(type))); }
		internal static Object[] TypedArray(Type type, IEnumerable<Object> found)
		{
			Object[] items = found.ToArray();
			Object[] typed = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, items.Length) : new Object[items.Length];
			Array.Copy(items, typed, items.Length);
			return typed;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return Scene.Find(typeof(T), false).Concat(LoadedAssets(typeof(T))).Cast<T>().ToArray(); }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, position, rotation, null); }

		internal Object MemberwiseCopy() { return (Object)MemberwiseClone(); }
	}

	public class ScriptableObject : Object
	{
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keepOnLoad;
		internal bool isAsset;
		/// <summary>
		/// The tag here is a plain field and accepts any string, unlike Unity, which throws when a
		/// tag not defined in the project is assigned.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			Transform t = new Transform();
			t.owner = this;
			components.Add(t);
			if (!asset) Scene.Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || isAsset) return false;
				Transform p = transform.parent;
				return activeSelfValue && (p == null || p.gameObject.activeInHierarchy);
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public SceneManagement.Scene scene { get { return new SceneManagement.Scene(!transform.root.gameObject.isAsset); } }
		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			bool wasActive = activeInHierarchy;
			activeSelfValue = value;
			bool nowActive = activeInHierarchy;
			if (wasActive != nowActive) Lifecycle.HierarchyActiveChanged(this, nowActive);
		}
		// legacy shortcuts of Unity 4
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type required in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (required != null && GetComponent(required) == null) AddComponent(required);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			Lifecycle.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal IEnumerable<Component> Live { get { return components.Where(c => !c.destroyed); } }
		public Component GetComponent(Type type) { return Live.FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return Live.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return Live.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Descendants(includeInactive).SelectMany(g => g.Live).OfType<T>().ToArray(); }

		internal IEnumerable<GameObject> Descendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy && !isAsset) yield break;
			yield return this;
			foreach (Transform child in transform.ChildList.ToArray())
				foreach (GameObject g in child.gameObject.Descendants(includeInactive)) yield return g;
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (MonoBehaviour mb in Live.OfType<MonoBehaviour>().ToArray())
				received |= Messages.Send(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject root in Scene.Roots())
			{
				foreach (GameObject g in root.Descendants(false))
				{
					if (g.name != parts[parts.Length - 1]) continue;
					if (parts.Length == 1) return g;
					Transform t = g.transform;
					bool ok = true;
					for (int i = parts.Length - 2; i >= 0 && ok; i--)
					{
						t = t.parent;
						ok = t != null && t.name == parts[i];
					}
					if (ok && (!name.StartsWith("/") || t.parent == null)) return g;
				}
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
		/// for an undefined tag.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Scene.Roots().SelectMany(r => r.Descendants(false)).Where(g => g.tag == tag).ToArray();
		}
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
			else if (type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder) go.AddComponent<CapsuleCollider>();
			else if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
			else go.AddComponent<MeshCollider>();
			RenderUtil.SetUpPrimitive(go, type);
			return go;
		}

		internal void RemoveComponentNow(Component c)
		{
			if (c.destroyed) return;
			Lifecycle.ComponentDestroyed(c);
			c.destroyed = true;
			components.Remove(c);
		}
		internal void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform child in transform.ChildList.ToArray()) child.gameObject.DestroyNow();
			foreach (Component c in components.ToArray()) if (!(c is Transform)) RemoveComponentNow(c);
			Transform parent = transform.parent;
			if (parent != null) parent.ChildList.Remove(transform);
			transform.destroyed = true;
			destroyed = true;
			Scene.Unregister(this);
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner?.transform; } }
		public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool active { get { return owner.activeInHierarchy; } set { owner.SetActive(value); } }
		public bool CompareTag(string t) { return owner.tag == t; }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

		// legacy shortcuts of Unity 4
		public Renderer renderer { get { return owner.GetComponent<Renderer>(); } }
		public Animation animation { get { return owner.GetComponent<Animation>(); } }
		public AudioSource audio { get { return owner.GetComponent<AudioSource>(); } }
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (this is MonoBehaviour mb && owner != null && owner.activeInHierarchy) Lifecycle.EnabledChanged(mb, value);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enableCalled;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Lifecycle.PendingInvoke> invokes = new List<Lifecycle.PendingInvoke>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			Coroutine co = new Coroutine(this, routine);
			coroutines.Add(co);
			co.Step();
			return co;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			IEnumerator e = (IEnumerator)m.Invoke(this, value == null ? new object[0] : new[] { value });
			Coroutine co = StartCoroutine(e);
			if (co != null) co.methodName = methodName;
			return co;
		}
		public void StopCoroutine(string methodName) { foreach (Coroutine c in coroutines.ToArray()) if (c.methodName == methodName) c.Stop(); }
		public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) c.Stop(); }

		public void Invoke(string methodName, float time) { invokes.Add(new Lifecycle.PendingInvoke(methodName, Time.time + time, -1f)); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { invokes.Add(new Lifecycle.PendingInvoke(methodName, Time.time + time, repeatRate)); }
		public void CancelInvoke() { invokes.Clear(); }
		public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly bool valid;
		internal Scene(bool valid) { this.valid = valid; }
		public bool IsValid() { return valid; }
	}
}
