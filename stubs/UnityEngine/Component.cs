// Stand-in of the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, shortcuts).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Awoken;      // Awake has run
		internal bool m_Enabled;     // OnEnable was the last of OnEnable/OnDisable to run
		internal bool m_Started;     // Start has run

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.transform; } }
		public override string name { get { return m_GameObject == null ? base.name : m_GameObject.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }

		// Whether the component counts as enabled (Behaviour overrides; others are always on).
		internal virtual bool IsEnabledFlag { get { return true; } }
		// Engine hooks for built-in components.
		internal virtual void OnAdded() { }
		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }
		internal virtual void EngineTick(float dt) { }
		internal virtual void EngineDestroy() { }
		// Called on a fresh clone after its serialized fields were copied from `original`.
		internal virtual void OnCloned(Component original, Func<object, object> remap) { }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
	}

	public class Behaviour : Component
	{
		bool m_EnabledSelf = true;
		public bool enabled
		{
			get { return m_EnabledSelf; }
			set
			{
				if (m_EnabledSelf == value) return;
				m_EnabledSelf = value;
				if (m_GameObject != null) Engine.SyncComponent(this);
			}
		}
		internal override bool IsEnabledFlag { get { return m_EnabledSelf; } }
	}

	/// <summary>
	/// Only coroutines are stubbed in this class. Unity's MonoBehaviour also has StopAllCoroutines,
	/// Invoke, InvokeRepeating, CancelInvoke and print, which this stub lacks.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object result;
			if (!Engine.Invoke(this, methodName, value, true, out result))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = result as IEnumerator;
			return routine == null ? null : Coroutines.Start(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }
	}
}
