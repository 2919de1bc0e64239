// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour (messages found by name), Transform.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		[ThreadStatic] internal static GameObject sOwner;
		internal GameObject mGameObject;
		internal bool mAwoken;

		public Component() { mGameObject = sOwner; }

		public GameObject gameObject => mGameObject;
		public Transform transform => (object)mGameObject == null ? null : mGameObject.transform;
		public override string name {
			get => (object)mGameObject == null ? "" : mGameObject.name;
			set { if ((object)mGameObject != null) mGameObject.name = value; }
		}
		public T GetComponent<T>() => mGameObject.GetComponent<T>();
		public Component GetComponent(Type type) => mGameObject.GetComponent(type);
		public T[] GetComponents<T>() => mGameObject.GetComponents<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
		public bool isActiveAndEnabled => enabled && mGameObject.mActive;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Only these six messages are ever called; OnEnable, OnDisable, FixedUpdate and the
		/// physics messages that Unity sends are never found here.
		/// </summary>
		static readonly string[] sMessages = { "Awake", "Start", "Update", "LateUpdate", "OnGUI", "OnDestroy" };
		static readonly Dictionary<Type, MethodInfo[]> sCache = new Dictionary<Type, MethodInfo[]>();

		internal bool mStarted;
		internal readonly Action mAwake, mStart, mUpdate, mLateUpdate, mOnGUI, mOnDestroy;

		public MonoBehaviour()
		{
			var m = messages_(GetType());
			mAwake = bind_(m[0]); mStart = bind_(m[1]); mUpdate = bind_(m[2]);
			mLateUpdate = bind_(m[3]); mOnGUI = bind_(m[4]); mOnDestroy = bind_(m[5]);
		}

		// the first declaration found from the runtime type up, private ones in base classes included
		static MethodInfo[] messages_(Type type)
		{
			lock (sCache) {
				if (sCache.TryGetValue(type, out var found)) return found;
				found = new MethodInfo[sMessages.Length];
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				for (int i = 0; i < sMessages.Length; i++)
					for (var t = type; t != null && t != typeof(MonoBehaviour) && found[i] == null; t = t.BaseType)
						found[i] = t.GetMethod(sMessages[i], flags, null, Type.EmptyTypes, null);
				sCache[type] = found;
				return found;
			}
		}
		Action bind_(MethodInfo mi)
		{
			if (mi == null) return null;
			if (mi.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), this, mi);
			// A message that returns a value is called and its result dropped, so an IEnumerator
			// Start is never stepped, unlike Unity, which runs it as a coroutine.
			return () => mi.Invoke(this, null);
		}

		public static void print(object message) { Debug.Log(message); }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}

	public enum Space { World, Self }

	// no parents: local values are the world values
	public class Transform : Component
	{
		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 localPosition { get => position; set => position = value; }
		public Quaternion localRotation { get => rotation; set => rotation = value; }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => eulerAngles; set => eulerAngles = value; }
		public Vector3 lossyScale => localScale;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo) { position += relativeTo == Space.Self ? rotation * translation : translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
	}
}
