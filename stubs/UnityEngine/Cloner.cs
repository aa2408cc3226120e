// Stand-in of the Unity engine: Instantiate — deep clone of a GameObject hierarchy with references inside it remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (srcGo == null)
			{
				// Objects other than GameObjects and components are copied shallowly here, so
				// reference fields such as lists stay shared with the original, whereas Unity
				// copies their serialized data.
				var copy = original is Material ? new Material((Material)original) : (Object)MemberwiseCopy(original);
				copy.m_Destroyed = false;
				copy.NewId();
				copy.m_DontDestroy = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Engine.Holding++;
			GameObject clone;
			try
			{
				clone = CloneTree(srcGo, null, map);
				clone.name = srcGo.name + "(Clone)";
				// The copy comes out at the original's world place unless one is given.
				clone.transform.position = position ?? srcGo.transform.position;
				clone.transform.rotation = rotation ?? srcGo.transform.rotation;
				Func<object, object> remap = o => Remap(o, map);
				foreach (var pair in map)
				{
					var src = pair.Key as Component;
					if (src == null || src is Transform) continue;
					var dst = (Component)pair.Value;
					CopyFields(src, dst, src.GetType(), remap);
					dst.OnCloned(src, remap);
				}
			}
			finally { Engine.Holding--; }
			if (Engine.InLoop && Engine.Holding == 0) Engine.SyncTree(clone);
			object result;
			map.TryGetValue(original, out result);
			return (Object)result;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name);
			map[src] = go;
			map[src.transform] = go.transform;
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_ActiveSelf = src.m_ActiveSelf;
			Transform st = src.transform, t = go.transform;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.m_GameObject = go;
				go.m_Components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in st.m_Children) CloneTree(child.m_GameObject, t, map);
			return go;
		}

		static object Remap(object o, Dictionary<object, object> map)
		{
			object mapped;
			return o != null && map.TryGetValue(o, out mapped) ? mapped : o;
		}

		// Copies the fields Unity would serialize: for scripts, public or [SerializeField] fields of serializable types;
		// for built-in components, every plain field (their lists are rebuilt by OnCloned).
		static void CopyFields(object src, object dst, Type type, Func<object, object> remap)
		{
			bool builtIn = type.Assembly == typeof(Object).Assembly;
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool tBuiltIn = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsStatic || f.IsLiteral || f.IsInitOnly) continue;
					if (tBuiltIn)
					{
						if (f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(f.FieldType))
							f.SetValue(dst, remap(f.GetValue(src)));
						else if (f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
							f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, remap, 0));
						continue;
					}
					if (f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!Serializable(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, remap, 0));
				}
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType) return false;
			if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
			return t.IsSerializable;
		}

		static object CopyValue(object v, Type declared, Func<object, object> remap, int depth)
		{
			if (v == null) return null;
			if (v is Object) return remap(v);
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			// Past depth 8 the nested object is shared with the original here, whereas Unity, at
			// its serialization depth limit, leaves deeper data out of the copy.
			if (depth > 8) return v;
			if (t.IsArray)
			{
				var src = (Array)v;
				Array arr = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), t.GetElementType(), remap, depth + 1), i);
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v) list.Add(CopyValue(item, t.GetGenericArguments()[0], remap, depth + 1));
				return list;
			}
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
			// [Serializable] class or struct: copied field by field
			object copy = t.IsValueType ? v : RuntimeHelpers.GetUninitializedObject(t);
			if (!t.IsValueType)
			{
				ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor != null) copy = ctor.Invoke(null);
			}
			for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(Fields))
				{
					if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!Serializable(f.FieldType)) continue;
					f.SetValue(copy, CopyValue(f.GetValue(v), f.FieldType, remap, depth + 1));
				}
			return copy;
		}

		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		internal static object MemberwiseCopy(object o) { return s_MemberwiseClone.Invoke(o, null); }
	}
}
