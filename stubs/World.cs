// Engine stand-in: the player loop (Awake/Start/FixedUpdate/Update/coroutines/invokes/OnGUI),
// message dispatch by reflection, destruction and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class World
	{
		internal static List<GameObject> objects = new List<GameObject>();
		static List<Behaviour> awakeQueue;
		internal static int prefabDepth;
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Invocation> invokes = new List<Invocation>();
		static List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static int frame;

		class Invocation { public MonoBehaviour owner; public string name; public float due, rate; }

		internal static void Reset()
		{
			objects.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear();
			awakeQueue = null; prefabDepth = 0; frame = 0;
		}

		internal static void Register(GameObject go)
		{
			if (prefabDepth > 0) return;
			go.inWorld = true;
			objects.Add(go);
		}

		internal static List<GameObject> Objects()
		{
			var list = new List<GameObject>();
			foreach (GameObject go in objects) if (!go.destroyed) list.Add(go);
			return list;
		}

		internal static void Awaken(Behaviour b)
		{
			if (!b.gameObject.inWorld || !(b is MonoBehaviour)) return;
			if (awakeQueue != null) { awakeQueue.Add(b); return; }
			var mb = (MonoBehaviour)b;
			if (mb.awoken) return;
			mb.awoken = true;
			Call(mb, "Awake", null, false);
		}

		internal static void BuildScene(Action build)
		{
			awakeQueue = new List<Behaviour>();
			try { build(); }
			finally
			{
				List<Behaviour> queued = awakeQueue;
				awakeQueue = null;
				foreach (Behaviour b in queued) Awaken(b);
			}
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name) { m = mi; break; }
			methods[key] = m;
			return m;
		}

		// Calls a message on a behaviour when it has it; a returned IEnumerator runs as a coroutine.
		internal static bool Call(MonoBehaviour mb, string name, object[] args, bool anyArity)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return false;
			int n = m.GetParameters().Length;
			object[] callArgs = n == 0 ? null : args != null && args.Length == n ? args : args != null && args.Length > n ? args[..n] : null;
			if (n > 0 && callArgs == null) { if (!anyArity) return false; callArgs = new object[n]; if (args != null) Array.Copy(args, callArgs, args.Length); }
			object result;
			try { result = m.Invoke(mb, callArgs); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return true; }
			if (result is IEnumerator) StartCoroutine(mb, (IEnumerator)result, null);
			return true;
		}

		static List<MonoBehaviour> Behaviours(bool enabledOnly)
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour && !c.destroyed && (!enabledOnly || ((MonoBehaviour)c).enabled)) list.Add((MonoBehaviour)c);
			return list;
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in Behaviours(true))
				if (!mb.destroyed && mb.enabled && mb.started)
				{
					if (message == "OnGUI") GUI.ResetState();
					Call(mb, message, null, false);
				}
		}

		internal static void Step()
		{
			frame++;
			Time.BeginFrame();
			Input.BeginFrame();
			WWW.BeginFrame();
			GUI.BeginFrame();
			foreach (MonoBehaviour mb in Behaviours(true))
				if (!mb.started && mb.awoken && !mb.destroyed) { mb.started = true; Call(mb, "Start", null, false); }
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Broadcast("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.inFixedStep = false;
			}
			Broadcast("Update");
			foreach (Coroutine c in coroutines.ToArray()) if (!c.done && c.steppedFrame != frame && Ready(c)) Advance(c);
			coroutines.RemoveAll(c => c.done);
			foreach (Invocation inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv) || Time.time < inv.due) continue;
				if (inv.rate < 0) invokes.Remove(inv); else inv.due += Mathf.Max(inv.rate, 0.0001f);
				if (!inv.owner.destroyed) Call(inv.owner, inv.name, null, true);
			}
			// Each started, enabled behaviour gets OnGUI once per frame, after a GUI state reset;
			// Unity calls OnGUI several times a frame, once per GUI event such as layout, repaint
			// and input.
			Broadcast("OnGUI");
			foreach (MonoBehaviour mb in Behaviours(true))
				if (mb.started && mb.gameObject.camera != null && mb.gameObject.camera.enabled) Call(mb, "OnPostRender", null, false);
			GUI.EndFrame();
			foreach (var pair in toDestroy.ToArray())
				if (pair.Value <= Time.time) { toDestroy.Remove(pair); DestroyNow(pair.Key); }
			Application.FinishLoad();
		}

		static bool Ready(Coroutine c)
		{
			object w = c.waitingOn;
			if (w is WaitForSeconds) return Time.time >= ((WaitForSeconds)w).until;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is WWW) return ((WWW)w).isDone;
			// Any other yielded value, null included, resumes on the next frame after Update here;
			// Unity instead resumes WaitForFixedUpdate after the next physics step and
			// WaitForEndOfFrame after rendering.
			return true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var c = new Coroutine { owner = owner, routine = routine, methodName = name };
			if (routine == null) { c.done = true; return c; }
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			if (c.owner.destroyed || c.owner.gameObject.destroyed) { c.done = true; return; }
			bool more;
			c.steppedFrame = frame;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more)
			{
				c.done = true;
				foreach (Coroutine waiting in coroutines.ToArray())
					if (waiting.waitingOn == c && !waiting.done) Advance(waiting);
				return;
			}
			object w = c.routine.Current;
			if (w is WaitForSeconds) ((WaitForSeconds)w).until = Time.time + ((WaitForSeconds)w).seconds;
			if (w is IEnumerator) w = StartCoroutine(c.owner, (IEnumerator)w, null);
			c.waitingOn = w;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == owner && (name == null || c.methodName == name)) c.done = true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
		{
			invokes.Add(new Invocation { owner = owner, name = name, due = Time.time + time, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string name)
		{
			invokes.RemoveAll(i => i.owner == owner && (name == null || i.name == name));
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		/// <summary>
		/// Destruction here only marks objects and their components destroyed and unlinks them, and
		/// OnDisable and OnDestroy are never called; Unity calls both on each behaviour it
		/// destroys.
		/// </summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject)
			{
				var go = (GameObject)obj;
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components) c.destroyed = true;
				if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
				Physics.Forget(go);
			}
			else if (obj is Transform) DestroyNow(((Transform)obj).gameObject);
			else if (obj is Component)
			{
				obj.destroyed = true;
				((Component)obj).gameObject.components.Remove((Component)obj);
			}
			else obj.destroyed = true;
			foreach (Coroutine c in coroutines)
				if (c.owner.destroyed) c.done = true;
			invokes.RemoveAll(i => i.owner.destroyed);
		}

		internal static void Unload()
		{
			foreach (GameObject go in Objects())
				if (go.transform.parent == null && !go.keep) DestroyNow(go);
			toDestroy.Clear();
		}
	}
}
