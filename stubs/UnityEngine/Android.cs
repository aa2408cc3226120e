// Stand-in of the Unity engine: AndroidJavaClass / AndroidJavaObject — every call is reported ("android <name>.<Method>(<args>)") and answers defaults.
using System;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string m_Name;
		internal AndroidJavaObject(string name, bool named) { m_Name = name; }
		public AndroidJavaObject(string className, params object[] args) { m_Name = className; }

		static string Arg(object a)
		{
			if (a == null) return "null";
			if (a is AndroidJavaObject) return ((AndroidJavaObject)a).m_Name;
			if (a is bool) return (bool)a ? "true" : "false";
			if (a is Array)
			{
				var parts = new System.Collections.Generic.List<string>();
				foreach (object o in (Array)a) parts.Add(Arg(o));
				return "[" + string.Join(", ", parts) + "]";
			}
			return Convert.ToString(a, CultureInfo.InvariantCulture);
		}

		internal T Answer<T>(string member, object[] args)
		{
			var parts = new string[args == null ? 0 : args.Length];
			for (int i = 0; i < parts.Length; i++) parts[i] = Arg(args[i]);
			Host.Emit("android " + m_Name + "." + member + "(" + string.Join(", ", parts) + ")");
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(member, true);
			return default(T);
		}

		public void Call(string methodName, params object[] args) { Answer<object>(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
		public void CallStatic(string methodName, params object[] args) { Answer<object>(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
		public T Get<T>(string fieldName) { return Answer<T>(fieldName, null); }
		public void Set<T>(string fieldName, T val) { Answer<object>(fieldName, new object[] { val }); }
		public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName, null); }
		public void SetStatic<T>(string fieldName, T val) { Answer<object>(fieldName, new object[] { val }); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
