// Stand-in for the Unity engine's API (UnityEngine.Object): a plain replacement written for this
// project so the game's scripts run outside the engine. Destroyed objects compare equal to null,
// Instantiate clones a whole hierarchy and remaps the references that point inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId = 1;
		[NonSerialized] int m_id = s_nextId++;
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }

		public int GetInstanceID() { return m_id; }

		/// <summary>
		/// This gives the short type name, such as "Cube (GameObject)". Unity prints the
		/// namespace-qualified name, as in "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public override bool Equals(object o) { return o is Object other ? this == other : o == null && IsNull(this); }

		public override int GetHashCode() { return m_id; }

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, t => { t.position = position; t.rotation = rotation; });
		}

		/// <summary>Destroys at the end of the frame, as the engine does.</summary>
		public static void Destroy(Object obj) { Engine.QueueDestroy(obj, 0); }

		public static void Destroy(Object obj, float t) { Engine.QueueDestroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// This stub marks the root of the given object's hierarchy as persistent even when the
			// object is a child. Unity accepts only a root game object or a component on one. For
			// a child, Unity logs a warning and keeps nothing across loads.
			if (go != null) go.transform.root.gameObject.m_persistent = true;
		}

		/// <summary>Returns an array typed as T[] holding the live objects of active game objects.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.active) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				foreach (Component c in go.m_components)
					if (type.IsInstanceOfType(c) && !c.m_destroyed) found.Add(c);
			}
			Array array = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
			return (Object[])array;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
	}

	/// <summary>Copies objects the way the engine's serializer does.</summary>
	static class Cloner
	{
		public static Object Clone(Object original, Action<Transform> place)
		{
			if (original is Component || original is GameObject)
			{
				GameObject source = original as GameObject ?? ((Component)original).gameObject;
				Dictionary<Object, Object> map = new Dictionary<Object, Object>();
				GameObject root = CloneHierarchy(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component c) CopyFields(c, pair.Value, map);
				root.name = source.name + "(Clone)";
				root.transform.m_localPosition = source.transform.position;
				root.transform.m_localRotation = source.transform.rotation;
				root.transform.m_localScale = source.transform.lossyScale;
				if (place != null) place(root.transform);
				Engine.Activate(root, true);
				return map[original];
			}
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, copy, new Dictionary<Object, Object>());
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.m_active = source.m_active;
			copy.layer = source.layer;
			copy.tag = source.tag;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.m_parent = parent;
			if (parent != null) parent.m_children.Add(copy.transform);
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.m_children)
				CloneHierarchy(child.gameObject, copy.transform, map);
			return copy;
		}

		/// <summary>Engine types copy all their state; game types copy what the serializer keeps.</summary>
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					yield return f;
				}
			}
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(source.GetType()))
			{
				if (!Serializable(f.FieldType)) continue;
				f.SetValue(target, Copy(f.GetValue(source), map));
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object Copy(object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Copy(item, map));
				return copy;
			}
			object clone = Activator.CreateInstance(value.GetType(), true);
			CopyFields(value, clone, map);
			return clone;
		}

		/// <summary>Gives null serialized fields of a new game component the values the serializer
		/// would have given them: empty arrays and lists, empty strings and new plain objects.</summary>
		internal static void FillDefaults(object target, int depth)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.DeclaringType.Assembly == typeof(Object).Assembly || f.GetValue(target) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray && Serializable(t)) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t)) f.SetValue(target, Activator.CreateInstance(t));
				else if (t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
				{
					object value = Activator.CreateInstance(t);
					FillDefaults(value, depth + 1);
					f.SetValue(target, value);
				}
			}
		}
	}
}
