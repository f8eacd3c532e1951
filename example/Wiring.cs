using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What a scene file would hold: objects with components, and every reference a scene sets.
/// Fill gives each unset public (or [SerializeField]) reference field a new child object carrying
/// that component; a singleton type (static instance/Instance) is made once and shared.
/// </summary>
public static class Wiring
{
	public static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		return go;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	/// <summary>Fills every component on go and its children.</summary>
	public static void FillAll(GameObject go, int depth = 3)
	{
		foreach (var c in go.GetComponentsInChildren<Component>(true).ToList()) Fill(c, depth);
	}

	public static void Fill(Component c, int depth = 3)
	{
		if (depth <= 0 || c == null || c is Transform) return;
		for (var t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
				if (f.IsInitOnly || f.IsLiteral) continue;
				var value = f.GetValue(c);
				if (value is UnityEngine.Object o && o) continue;
				if (value != null && !(value is UnityEngine.Object)) continue;
				var made = Make(f.FieldType, c.gameObject, f.Name, depth);
				if (made != null) f.SetValue(c, made);
			}
	}

	static object Make(Type type, GameObject parent, string name, int depth)
	{
		if (type == typeof(GameObject)) return Child(parent, name);
		if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
		if (typeof(IList).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
			return Activator.CreateInstance(type);
		if (type == typeof(Collider)) type = typeof(BoxCollider);
		if (type == typeof(Renderer)) type = typeof(MeshRenderer);
		if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
		{
			var single = Singleton(type);
			if (single != null) return single;
			var comp = Child(parent, name).AddComponent(type);
			Fill(comp, depth - 1);
			return comp;
		}
		if (type == typeof(Material)) return new Material(Shader.Find("Diffuse"));
		if (type == typeof(AudioClip)) return AudioClip.Create(name, 1f);
		return null;
	}

	/// <summary>The shared object of a type with a static instance/Instance, made once.</summary>
	static Component Singleton(Type type)
	{
		var member = type.GetMember("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase)
			.FirstOrDefault(m => (m as FieldInfo)?.FieldType == type || (m as PropertyInfo)?.PropertyType == type);
		if (member == null) return null;
		var found = UnityEngine.Object.FindObjectOfType(type) as Component;
		if (found != null) return found;
		if (member is PropertyInfo p) return p.GetValue(null) as Component;
		var comp = new GameObject(type.Name).AddComponent(type);
		Fill(comp);
		return comp;
	}
}
