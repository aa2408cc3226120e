// Stand-in of the Unity engine: AndroidJavaClass / AndroidJavaObject — every call is reported ("android <name>.<Method>(<args>)") and answers defaults.
using System;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string m_Name;
		internal AndroidJavaObject(string name, bool named) { m_Name = name; }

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
		/// <summary>
		/// GetStatic gives default(T) here, or a new AndroidJavaObject named after the field,
		/// unlike Unity, which reads the Java class's static field.
		/// </summary>
		public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName, null); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
