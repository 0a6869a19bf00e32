// Stand-in for the Unity engine's serialization rules and Instantiate: which fields are serialized, and cloning a whole hierarchy with references inside it re-pointed at the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The engine's rules for which fields a component or [Serializable] class keeps.</summary>
	internal static class Serialization
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly EngineAssembly = typeof(Object).Assembly;

		static bool IsEngineBase(Type t) { return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object) || t == typeof(ValueType); }

		internal static bool IsSerializableType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
			return IsSerializableElement(t);
		}

		static bool IsSerializableElement(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType && t.Assembly == EngineAssembly) return true;
			if (t.IsArray || t.IsInterface || t.IsAbstract || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		/// <summary>Serialized fields of a script or [Serializable] type: public or [SerializeField], not static, readonly or [NonSerialized];
		/// for the engine's own components, all their state but what is marked [NonSerialized].</summary>
		internal static FieldInfo[] Fields(Type type)
		{
			if (_fields.TryGetValue(type, out FieldInfo[] found)) return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool engine = t.Assembly == EngineAssembly;
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (engine ? f.FieldType.IsSubclassOf(typeof(Delegate)) : !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !IsSerializableType(f.FieldType)) continue;
					list.Add(f);
				}
			}
			found = list.ToArray();
			_fields[type] = found;
			return found;
		}

		/// <summary>A field that can be set by name from data: public or [SerializeField] (also inherited private ones), not [NonSerialized].</summary>
		internal static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Declared);
				if (f != null && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) return f;
			}
			return null;
		}

		internal static object NewInstance(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}
	}

	internal static class Cloner
	{
		internal static Object Instantiate(Object original)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = original.CloneAsset();
				copy.NewIdentity();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			GameObject root = Build(source, map, made);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> p in map.ToList())
				if (p.Key is Component c && !(c is Transform)) CopyFields(c, (Component)p.Value, map);

			foreach (GameObject go in made)
			{
				go._inScene = true;
				Engine.Register(go);
			}
			Engine.ActivityChanged(root, false);
			return original is Component ? (Object)map[original] : root;
		}

		static GameObject Build(GameObject source, Dictionary<object, object> map, List<GameObject> made)
		{
			GameObject clone = new GameObject(source.name, false);
			made.Add(clone);
			clone.tag = source.tag;
			clone.layer = source.layer;
			clone._activeSelf = source._activeSelf;
			Transform st = source.transform, ct = clone.transform;
			ct._localPosition = st._localPosition;
			ct._localRotation = st._localRotation;
			ct._localScale = st._localScale;
			map[source] = clone;
			map[st] = ct;
			foreach (Component c in source._components)
				if (!(c is Transform) && c.IsAlive) map[c] = clone.AttachNew(c.GetType());
			foreach (Transform child in st._children)
			{
				GameObject cc = Build(child.gameObject, map, made);
				cc.transform._parent = ct;
				ct._children.Add(cc.transform);
			}
			return clone;
		}

		static void CopyFields(Component source, Component target, Dictionary<object, object> map)
		{
			if (source is Behaviour sb) ((Behaviour)target)._enabled = sb._enabled;
			foreach (FieldInfo f in Serialization.Fields(source.GetType()))
				f.SetValue(target, Copy(f.GetValue(source), map, 0));
			target.OnEngineCloned(source, o => Copy(o, map, 0));
		}

		/// <summary>A serialized value as the clone gets it: objects inside the clone re-pointed, others kept; collections and [Serializable] values copied.</summary>
		internal static object Copy(object value, Dictionary<object, object> map, int depth)
		{
			// A null [Serializable] class field stays null on the clone in this stub, whereas
			// Unity's serializer does not keep null for such classes and gives the field a new
			// default instance.
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || (t.IsValueType && t.Assembly == typeof(Object).Assembly)) return value;
			if (value is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), map, depth), i);
				return copy;
			}
			if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) copy.Add(Copy(item, map, depth));
				return copy;
			}
			// In this stub, [Serializable] values nested more than eight levels deep come out
			// null. Unity's own serializer applies its depth limit at 10 levels.
			if (depth > 7 || !Serialization.IsSerializableType(t)) return null;
			object result = Serialization.NewInstance(t);
			foreach (FieldInfo f in Serialization.Fields(t)) f.SetValue(result, Copy(f.GetValue(value), map, depth + 1));
			return result;
		}
	}
}
