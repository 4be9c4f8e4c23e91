// Stand-in for Unity's prefab assets, which the editor serializes: a prefab shipped as a JSON file (.prefab), read when an asset
// bundle or Resources loads it. The file holds the object tree: each object's name, layer, tag, active state, transform
// ("position", "rotation" in degrees, "scale", "rect" for a RectTransform's size), its components by type name with their
// serialized fields by name (or an engine component's properties), and its children. A layer, and a layer mask, is given by
// layer names. A field that references an asset holds its Resources path; one that references an object of the prefab holds
// {"ref": "Child/Grandchild"} (the path from the prefab's root, "" for the root), which gives that object or its component of
// the field's type, or of the type named by "component". An empty file is an empty GameObject.
// The prefab stays outside the scenes, as a loaded prefab asset does: only its copies (Instantiate) come to life.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	internal static class PrefabFile
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static GameObject Read(string name, string json)
		{
			JObject root = string.IsNullOrWhiteSpace(json) ? new JObject() : JObject.Parse(json);
			var fields = new List<(Component component, JObject data)>();
			GameObject prefab = Build(root, name, null, fields);
			var serializer = JsonSerializer.Create(new JsonSerializerSettings
			{
				Converters = { new ReferenceConverter(prefab.transform), new LayerMaskConverter() },
				ContractResolver = new JsonUtility.FieldsResolver(),
				ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
				ObjectCreationHandling = ObjectCreationHandling.Replace,
			});
			foreach (var (component, data) in fields) { Fill(component, data, serializer); }
			return prefab;
		}

		static GameObject Build(JObject data, string defaultName, Transform parent, List<(Component, JObject)> fields)
		{
			var go = new GameObject((string)data["name"] ?? defaultName, false);
			GameObject.All.Remove(go);
			if (data["rect"] != null) { ((RectTransform)go.AddComponentSilently(typeof(RectTransform))).sizeDelta = data["rect"].ToObject<Vector2>(); }
			if (parent != null) { go.transform.SetParent(parent, false); }
			go.layer = data["layer"] == null ? 0 : LayerMask.NameToLayer((string)data["layer"]);
			go.tag = (string)data["tag"] ?? go.tag;
			go.activeSelfValue = (bool?)data["active"] ?? true;
			if (data["position"] != null) { go.transform.localPosition = data["position"].ToObject<Vector3>(); }
			if (data["rotation"] != null) { go.transform.localRotation = Quaternion.Euler(data["rotation"].ToObject<Vector3>()); }
			if (data["scale"] != null) { go.transform.localScale = data["scale"].ToObject<Vector3>(); }
			foreach (JObject c in data["components"] as JArray ?? new JArray())
			{
				string typeName = (string)c["type"];
				Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
				if (type == null) { throw new InvalidOperationException("Prefab " + defaultName + ": no component type " + typeName); }
				Component component = go.AddComponentSilently(type);
				if (component is Behaviour b) { b.enabledValue = (bool?)c["enabled"] ?? true; }
				fields.Add((component, c));
			}
			foreach (JObject child in data["children"] as JArray ?? new JArray()) { Build(child, "GameObject", go.transform, fields); }
			return go;
		}

		static void Fill(Component component, JObject data, JsonSerializer serializer)
		{
			foreach (JProperty p in data.Properties())
			{
				if (p.Name == "type" || p.Name == "enabled") { continue; }
				FieldInfo field = null;
				PropertyInfo property = null;
				for (Type t = component.GetType(); field == null && property == null && t != null; t = t.BaseType)
				{
					field = t.GetField(p.Name, Members);
					property = field == null ? t.GetProperty(p.Name, Members) : null;
				}
				if (field != null) { field.SetValue(component, p.Value.ToObject(field.FieldType, serializer)); }
				else if (property != null && property.CanWrite) { property.SetValue(component, p.Value.ToObject(property.PropertyType, serializer)); }
				else { throw new InvalidOperationException("Prefab: " + component.GetType().Name + " has no field " + p.Name); }
			}
		}

		/// <summary>An asset by its Resources path, or an object of the prefab by its path from the root.</summary>
		sealed class ReferenceConverter : JsonConverter
		{
			readonly Transform root;
			public ReferenceConverter(Transform root) { this.root = root; }
			public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
			public override bool CanWrite { get { return false; } }
			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.String) { return Resources.Load((string)reader.Value, objectType); }
				if (reader.TokenType != JsonToken.StartObject) { reader.Skip(); return null; }
				JObject o = JObject.Load(reader);
				string path = (string)o["ref"];
				Transform target = string.IsNullOrEmpty(path) ? root : Find(root, path);
				if (target == null) { throw new InvalidOperationException("Prefab " + root.name + ": no object at " + path); }
				string typeName = (string)o["component"];
				if (typeName == null && objectType.IsAssignableFrom(typeof(GameObject))) { return target.gameObject; }
				Component c = typeName != null ? target.gameObject.GetComponent(typeName) : target.gameObject.GetComponent(objectType);
				if (c == null) { throw new InvalidOperationException("Prefab " + root.name + ": no " + (typeName ?? objectType.Name) + " on " + path); }
				return c;
			}
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { }

			internal static Transform Find(Transform t, string path)
			{
				foreach (string part in path.Split('/'))
				{
					t = t.Children.FirstOrDefault(c => c.name == part);
					if (t == null) { return null; }
				}
				return t;
			}
		}

		/// <summary>A layer mask by the names of its layers.</summary>
		sealed class LayerMaskConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) { return objectType == typeof(LayerMask); }
			public override bool CanWrite { get { return false; } }
			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				return (LayerMask)LayerMask.GetMask(JArray.Load(reader).Select(t => (string)t).ToArray());
			}
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { }
		}
	}
}
