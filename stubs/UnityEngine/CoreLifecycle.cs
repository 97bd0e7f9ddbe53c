// Unity engine stand-in: the scene registry, the MonoBehaviour lifecycle and messages, coroutines, Invoke and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }
	public class WaitForEndOfFrame : YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Only 0 or 1 here, since a load here finishes in one step; Unity's progress also passes
		/// through values in between while it loads.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal string methodName;
		object waitingFor;
		float resumeAt;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}
		internal void Stop() { done = true; owner.coroutines.Remove(this); }

		// true when the coroutine may go on now
		internal bool Ready(bool endOfFrame)
		{
			if (done) return false;
			object w = waitingFor;
			if (w == null) return !endOfFrame;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= resumeAt;
			if (w is Coroutine c) return c.done;
			if (w is AsyncOperation op) return op.isDone;
			PropertyInfo isDone = w.GetType().GetProperty("isDone");
			if (isDone != null && isDone.PropertyType == typeof(bool)) return (bool)isDone.GetValue(w);
			return true;
		}

		internal void Step()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					UnityHost.ReportException(e);
					Stop();
					return;
				}
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					waitingFor = null;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				waitingFor = y;
				if (y is WaitForSeconds ws) resumeAt = Time.time + ws.seconds;
				return;
			}
		}
	}

	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		// a method of that name in the type or its bases (any access), with no parameter or one (-1: either)
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			var key = (type, name, args);
			if (cache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					int n = m.GetParameters().Length;
					if (args < 0 ? n <= 1 : n == args || (args == 1 && n == 0)) { found = m; break; }
				}
				if (found != null) break;
			}
			cache[key] = found;
			return found;
		}

		internal static bool Invoke(object target, string name)
		{
			MethodInfo m = FindMethod(target.GetType(), name, 0);
			if (m == null) return false;
			Call(target, m, null);
			return true;
		}

		internal static bool Send(object target, string name, object value)
		{
			MethodInfo m = FindMethod(target.GetType(), name, value == null ? -1 : 1);
			if (m == null) return false;
			object[] args = null;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1)
			{
				object v = value;
				if (v != null && !ps[0].ParameterType.IsInstanceOfType(v))
				{
					try { v = Convert.ChangeType(v, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture); }
					catch (Exception) { }
				}
				args = new[] { v };
			}
			object result = Call(target, m, args);
			if (result is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			return true;
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { UnityHost.ReportException(e.InnerException ?? e); }
			return null;
		}
	}

	internal static class Scene
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();

		internal static void Register(GameObject go) { roots.Add(go); }
		internal static void Unregister(GameObject go) { roots.Remove(go); }
		internal static void RootAdded(GameObject go) { if (!go.isAsset && !roots.Contains(go)) roots.Add(go); }
		internal static void RootRemoved(GameObject go) { roots.Remove(go); }
		internal static IEnumerable<GameObject> Roots() { return roots.ToArray().Where(g => !g.destroyed); }

		internal static IEnumerable<Object> Find(Type type, bool includeInactive)
		{
			if (typeof(GameObject) == type) return Roots().SelectMany(r => r.Descendants(includeInactive));
			return Roots().SelectMany(r => r.Descendants(includeInactive)).SelectMany(g => g.Live).Where(c => type.IsInstanceOfType(c));
		}

		internal static void ScheduleDestroy(Object obj, float at)
		{
			if (!destroyQueue.Any(d => ReferenceEquals(d.obj, obj))) destroyQueue.Add((obj, at));
		}
		internal static void ProcessDestroys()
		{
			foreach (var d in destroyQueue.ToArray())
			{
				if (d.at > Time.time) continue;
				destroyQueue.Remove(d);
				Object.DestroyImmediate(d.obj);
			}
		}

		internal static void Clear()
		{
			destroyQueue.Clear();
			foreach (GameObject g in Roots()) g.DestroyNow();
			roots.Clear();
			behaviours.Clear();
		}
	}

	internal static class Lifecycle
	{
		internal class PendingInvoke
		{
			internal readonly string method;
			internal float at;
			internal readonly float repeat;
			internal PendingInvoke(string method, float at, float repeat) { this.method = method; this.at = at; this.repeat = repeat; }
		}

		// while a scene loads, its objects are all made first and woken after, as Unity loads a scene
		static List<MonoBehaviour> loading;
		internal static void LoadScene(Action build)
		{
			loading = new List<MonoBehaviour>();
			try { build(); }
			finally
			{
				List<MonoBehaviour> made = loading;
				loading = null;
				foreach (MonoBehaviour mb in made)
					if (!mb.destroyed && mb.gameObject.activeInHierarchy) Activate(mb);
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			Serialization.FillDefaults(mb, 0);
			Scene.behaviours.Add(mb);
			if (loading != null) loading.Add(mb);
			else if (mb.gameObject.activeInHierarchy) Activate(mb);
		}

		static void Activate(MonoBehaviour mb)
		{
			if (loading != null) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Invoke(mb, "Awake");
			}
			if (mb.enabledValue && !mb.enableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.enableCalled = true;
				Messages.Invoke(mb, "OnEnable");
			}
		}
		static void Deactivate(MonoBehaviour mb)
		{
			if (!mb.enableCalled) return;
			mb.enableCalled = false;
			Messages.Invoke(mb, "OnDisable");
		}

		internal static void HierarchyActiveChanged(GameObject go, bool active)
		{
			foreach (GameObject g in go.Descendants(true).ToArray())
			{
				if (g != go && !g.activeSelfValue) continue;
				foreach (MonoBehaviour mb in g.Live.OfType<MonoBehaviour>().ToArray())
				{
					if (active) Activate(mb);
					else
					{
						Deactivate(mb);
						foreach (Coroutine co in mb.coroutines.ToArray()) co.Stop();
					}
				}
			}
		}

		internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
		{
			if (enabled) Activate(mb);
			else Deactivate(mb);
		}

		internal static void ComponentDestroyed(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			Deactivate(mb);
			if (mb.awoken) Messages.Invoke(mb, "OnDestroy");
			mb.coroutines.Clear();
			mb.invokes.Clear();
			Scene.behaviours.Remove(mb);
		}

		static bool Running(MonoBehaviour mb) { return !mb.destroyed && mb.enabledValue && mb.gameObject.activeInHierarchy; }

		internal static void StartPending()
		{
			// Each round starts behaviours that earlier Starts created, so those start within the
			// same call, but only up to 100 rounds; any still waiting after that start on a later
			// call, whereas Unity has no such cap.
			for (int guard = 0; guard < 100; guard++)
			{
				MonoBehaviour[] pending = Scene.behaviours.Where(mb => !mb.started && mb.awoken && Running(mb)).ToArray();
				if (pending.Length == 0) return;
				foreach (MonoBehaviour mb in pending)
				{
					if (mb.started || !Running(mb)) continue;
					mb.started = true;
					MethodInfo m = Messages.FindMethod(mb.GetType(), "Start", 0);
					if (m == null) continue;
					object r = Messages.Call(mb, m, null);
					if (r is IEnumerator e) mb.StartCoroutine(e);
				}
			}
		}

		internal static void Broadcast(string message, object arg = null)
		{
			foreach (MonoBehaviour mb in Scene.behaviours.ToArray())
				if (Running(mb) && mb.awoken) Messages.Send(mb, message, arg);
		}

		internal static void Call(string message)
		{
			foreach (MonoBehaviour mb in Scene.behaviours.ToArray())
			{
				if (!Running(mb) || !mb.started) continue;
				MethodInfo m = Messages.FindMethod(mb.GetType(), message, 0);
				if (m != null) Messages.Call(mb, m, null);
			}
		}

		internal static void RunInvokes()
		{
			foreach (MonoBehaviour mb in Scene.behaviours.ToArray())
			{
				if (mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
				foreach (PendingInvoke inv in mb.invokes.ToArray())
				{
					if (inv.at > Time.time || !mb.invokes.Contains(inv)) continue;
					if (inv.repeat > 0f) inv.at += inv.repeat;
					else mb.invokes.Remove(inv);
					if (!Messages.Invoke(mb, inv.method))
						Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + inv.method + " couldn't be called.");
				}
			}
		}

		internal static void RunCoroutines(bool endOfFrame)
		{
			foreach (MonoBehaviour mb in Scene.behaviours.ToArray())
			{
				if (mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
				foreach (Coroutine co in mb.coroutines.ToArray())
					if (co.Ready(endOfFrame)) co.Step();
			}
		}

		internal static void RunOnGUI()
		{
			MonoBehaviour[] guis = Scene.behaviours.Where(mb => Running(mb) && mb.started && Messages.FindMethod(mb.GetType(), "OnGUI", 0) != null).ToArray();
			foreach (Event e in UnityHost.GuiEventsForFrame())
			{
				Event.current = e;
				foreach (MonoBehaviour mb in guis)
				{
					if (!Running(mb)) continue;
					GUI.BeginOnGUI();
					Messages.Invoke(mb, "OnGUI");
				}
			}
		}
	}

	// what Unity's serializer does to a new script: serialized lists, arrays, strings and serializable classes are never null
	internal static class Serialization
	{
		internal static void FillDefaults(object target, int depth)
		{
			if (depth > 6) return;
			for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || f.GetValue(target) != null) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					object value = Default(f.FieldType);
					if (value == null) continue;
					f.SetValue(target, value);
					if (!(value is string) && !(value is Array) && !(value is IList)) FillDefaults(value, depth + 1);
				}
		}

		static object Default(Type type)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray && type.GetArrayRank() == 1) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type.IsClass && !type.IsAbstract && type.IsSerializable && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
				&& type.GetConstructor(Type.EmptyTypes) != null && !type.IsGenericType)
				return Activator.CreateInstance(type);
			return null;
		}
	}

	// Instantiate: copies a GameObject hierarchy (serialized fields of its components, references into the copy remapped) or any other object
	internal static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null)
			{
				Object copy = original.MemberwiseCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var added = new List<Component>();
			GameObject clone = CopyHierarchy(sourceGo, map, added);
			clone.name = sourceGo.name + "(Clone)";
			foreach (Component c in added) RemapFields(c, map);
			if (parent != null) clone.transform.SetParent(parent, false);
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			foreach (Component c in added) Lifecycle.ComponentAdded(c);
			return original is Component oc ? map[oc] : clone;
		}

		static GameObject CopyHierarchy(GameObject src, Dictionary<Object, Object> map, List<Component> added)
		{
			GameObject go = new GameObject(src.name, false);
			go.activeSelfValue = src.activeSelfValue;
			go.tag = src.tag;
			go.layer = src.layer;
			go.transform.CopyLocal(src.transform);
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.Live)
			{
				if (c is Transform) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.owner = go;
				if (c is Behaviour b) ((Behaviour)copy).enabledValue = b.enabledValue;
				CopyFields(c, copy);
				go.components.Add(copy);
				added.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.ChildList)
			{
				GameObject childCopy = CopyHierarchy(child.gameObject, map, added);
				childCopy.transform.SetParent(go.transform, false);
			}
			return go;
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.GetCustomAttributes(true).Any(a => a.GetType().Name == "SerializeField")))
						yield return f;
			// the engine's own components keep all their state
			for (Type t = type; t != null && t != typeof(Component) && t.Assembly == typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly) yield return f;
		}

		static void CopyFields(object from, object to)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), 0));
		}

		static object CopyValue(object v, int depth)
		{
			if (v == null || v is Object || v is string || v.GetType().IsValueType || depth > 8) return v;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), depth + 1), i);
				return copy;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v) copy.Add(CopyValue(item, depth + 1));
				return copy;
			}
			if (t.IsSerializable && !(v is Delegate) && t.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsNotSerialized && !f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(v), depth + 1));
				return copy;
			}
			return v;
		}

		static void RemapFields(Component c, Dictionary<Object, Object> map)
		{
			// Only references held directly in a field, or as elements of a List or
			// one-dimensional array, are moved onto the copy; references inside nested
			// serializable objects still point into the original, whereas Unity remaps every
			// reference into the copied hierarchy.
			foreach (FieldInfo f in SerializedFields(c.GetType()))
			{
				object v = f.GetValue(c);
				if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
				else if (v is IList list && !(v is Array && ((Array)v).Rank != 1))
				{
					for (int i = 0; i < list.Count; i++)
						if (list[i] is Object lo && map.TryGetValue(lo, out Object lm)) list[i] = lm;
				}
			}
		}
	}
}
