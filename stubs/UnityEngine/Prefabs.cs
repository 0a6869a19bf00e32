// Stand-in for the Unity engine's prefab assets: builds an inactive template object tree (not in the scene) from the stand-in's JSON prefab format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	/// <summary>
	/// One JSON object per GameObject: name, tag, layer, active, position, rotation (euler degrees), scale, components
	/// (type, enabled, fields) and children. Field values are plain JSON, {"ref": "Child/Path"} for an object of the same
	/// prefab, or {"asset": "path"} for a Resources asset.
	/// </summary>
	internal static class Prefabs
	{
		internal static GameObject FromJson(string json, string name)
		{
			JObject data = JObject.Parse(json);
			List<(Component, JObject)> pending = new List<(Component, JObject)>();
			GameObject root = Build(data, name, pending);
			foreach ((Component component, JObject fields) in pending)
				foreach (KeyValuePair<string, JToken> p in fields)
					SetMember(component, p.Key, p.Value, root, name);
			return root;
		}

		static GameObject Build(JObject data, string name, List<(Component, JObject)> pending)
		{
			GameObject go = new GameObject(name ?? (string)data["name"] ?? "GameObject", false);
			if (data["tag"] != null) go.tag = (string)data["tag"];
			if (data["layer"] != null) go.layer = (int)data["layer"];
			if (data["active"] != null) go._activeSelf = (bool)data["active"];
			Transform t = go.transform;
			if (data["position"] is JObject pos) t._localPosition = (Vector3)Value(pos, typeof(Vector3), null, name);
			if (data["rotation"] is JObject rot) t._localRotation = Quaternion.Euler((Vector3)Value(rot, typeof(Vector3), null, name));
			if (data["scale"] is JObject scale) t._localScale = (Vector3)Value(scale, typeof(Vector3), null, name);
			if (data["components"] is JArray components)
				foreach (JObject c in components)
				{
					string typeName = (string)c["type"];
					Type type = Application.FindType(typeName, typeof(Component));
					if (type == null)
					{
						Debug.LogError("Prefab '" + name + "': unknown component type '" + typeName + "'");
						continue;
					}
					Component component = go.AttachNew(type);
					if (c["enabled"] != null) SetMember(component, "enabled", c["enabled"], null, name);
					if (c["fields"] is JObject fields) pending.Add((component, fields));
				}
			if (data["children"] is JArray children)
				foreach (JObject child in children)
				{
					GameObject cg = Build(child, null, pending);
					cg.transform._parent = t;
					t._children.Add(cg.transform);
				}
			return go;
		}

		/// <summary>Sets a serialized field of that name, or else a public settable property.</summary>
		static void SetMember(object target, string member, JToken token, GameObject root, string prefab)
		{
			Type type = target.GetType();
			FieldInfo f = Serialization.FindField(type, member);
			if (f != null)
			{
				f.SetValue(target, Value(token, f.FieldType, root, prefab));
				return;
			}
			PropertyInfo p = type.GetProperty(member, BindingFlags.Instance | BindingFlags.Public);
			if (p != null && p.CanWrite && p.GetSetMethod() != null)
			{
				p.SetValue(target, Value(token, p.PropertyType, root, prefab));
				return;
			}
			Debug.LogWarning("Prefab '" + prefab + "': " + type.Name + " has no field '" + member + "'");
		}

		static object Value(JToken token, Type type, GameObject root, string prefab)
		{
			if (token == null || token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (token is JObject o && o["ref"] != null) return Reference(root, (string)o["ref"], type, prefab);
			if (token is JObject a && a["asset"] != null)
			{
				string path = (string)a["asset"];
				if (path.StartsWith("Resources/")) path = path.Substring("Resources/".Length);
				Object asset = Resources.Load(path, type);
				if (asset == null) Debug.LogWarning("Prefab '" + prefab + "': asset '" + path + "' not found as " + type.Name);
				return asset;
			}
			if (type.IsArray && token is JArray arr)
			{
				Type et = type.GetElementType();
				Array result = Array.CreateInstance(et, arr.Count);
				for (int i = 0; i < arr.Count; i++) result.SetValue(Value(arr[i], et, root, prefab), i);
				return result;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && token is JArray items)
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (JToken item in items) list.Add(Value(item, type.GetGenericArguments()[0], root, prefab));
				return list;
			}
			if (token is JObject members && !type.IsPrimitive && type != typeof(string) && !typeof(IDictionary).IsAssignableFrom(type) && !typeof(Object).IsAssignableFrom(type))
			{
				object result = Serialization.NewInstance(type);
				foreach (KeyValuePair<string, JToken> p in members) SetMember(result, p.Key, p.Value, root, prefab);
				return result;
			}
			return token.ToObject(type);
		}

		/// <summary>The object at a path from the prefab's root ("" is the root), as the GameObject, its Transform or its component of the type.</summary>
		static object Reference(GameObject root, string path, Type type, string prefab)
		{
			Transform t = string.IsNullOrEmpty(path) ? root.transform : root.transform.Find(path);
			if (t == null)
			{
				Debug.LogWarning("Prefab '" + prefab + "': no object at '" + path + "'");
				return null;
			}
			if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
			return t.gameObject.GetComponent(type);
		}
	}
}
