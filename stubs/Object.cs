// Engine stand-in: the base of every engine object, with cloning (Instantiate) and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object && this == (Object)o || o == null && this == null; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Instantiate(original);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : ((Component)copy).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}

		public static Object Instantiate(Object original)
		{
			if (!(original is GameObject) && !(original is Component)) return original.MemberwiseClone() as Object;
			GameObject root = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneObject(root, map);
			foreach (var pair in map)
				if (pair.Value is Component) RemapFields(pair.Value, map);
			copy.transform.parent = null;
			copy.name = root.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Value is GameObject) World.Register((GameObject)pair.Value);
			foreach (var pair in map)
				if (pair.Value is Behaviour) World.Awaken((Behaviour)pair.Value);
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CloneObject(GameObject source, Dictionary<object, object> map)
		{
			var go = (GameObject)source.MemberwiseClone();
			go.destroyed = false;
			go.inWorld = false;
			map[source] = go;
			go.components = new List<Component>();
			foreach (Component c in source.components)
			{
				// Every field of the component is carried over, private ones included, and
				// reference fields are then deep-copied or remapped to the clones; Unity copies
				// only serialized fields into the clone.
				var cc = (Component)c.MemberwiseClone();
				cc.gameObject = go;
				if (cc is MonoBehaviour) ((MonoBehaviour)cc).awoken = ((MonoBehaviour)cc).started = false;
				map[c] = cc;
				go.components.Add(cc);
				if (cc is Transform) go.transform = (Transform)cc;
			}
			Transform t = go.transform;
			t.children = new List<Transform>();
			foreach (Transform child in source.transform.children)
			{
				GameObject cg = CloneObject(child.gameObject, map);
				cg.transform.parentTransform = t;
				t.children.Add(cg.transform);
			}
			return go;
		}

		static void RemapFields(object target, Dictionary<object, object> map)
		{
			for (Type type = target.GetType(); type != typeof(Component) && type != typeof(object); type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.FieldType.IsValueType || !f.FieldType.IsPrimitive) f.SetValue(target, Copy(f.GetValue(target), map, 0));
		}

		static object Copy(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
			object mapped;
			if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
			if (depth > 8) return value;
			// A table (an animator's parameters) is the copy's own, holding the original's values.
			if (value is IDictionary)
			{
				var table = (IDictionary)Activator.CreateInstance(value.GetType());
				foreach (DictionaryEntry e in (IDictionary)value) table[e.Key] = Copy(e.Value, map, depth + 1);
				return table;
			}
			if (value is System.Array)
			{
				var array = (System.Array)((System.Array)value).Clone();
				if (!array.GetType().GetElementType().IsPrimitive)
					for (int i = 0; i < array.Length; i++) array.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
				return array;
			}
			Type type = value.GetType();
			if (type.IsSerializable && !type.IsValueType && !(value is IEnumerable) && !(value is Delegate))
			{
				object clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(clone, Copy(f.GetValue(clone), map, depth + 1));
				return clone;
			}
			return value;
		}

		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { if (obj != null) World.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (obj != null) World.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			// Marks the root of whatever hierarchy the object is in, so a child keeps its whole
			// tree; Unity honours this call only for root objects or their components, and warns
			// otherwise.
			if (go != null) go.transform.root.gameObject.keep = true;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in World.Objects())
			{
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			var typed = (Object[])System.Array.CreateInstance(type, found.Count);
			found.CopyTo(typed);
			return typed;
		}
	}
}
