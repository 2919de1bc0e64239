// Stand-in for the Unity engine: GameObject (components, activation, RequireComponent, primitives).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActive = true, mAsset, mKeep;
		readonly Transform mTransform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		// an asset (a prefab template from Resources) is not in the scene and gets no messages
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			mAsset = asset;
			mTransform = (Transform)addComponent_(typeof(Transform), null);
			mTransform.mAwoken = true;
			if (!asset) EngineLoop.sObjects.Add(this);
		}

		public Transform transform => mTransform;
		public GameObject gameObject => this;
		public bool activeSelf => mActive;
		/// <summary>
		/// This mirrors activeSelf and ignores parents; in Unity, activeInHierarchy is false
		/// whenever any parent is inactive.
		/// </summary>
		public bool activeInHierarchy => mActive;

		public void SetActive(bool value)
		{
			if (mActive == value) return;
			mActive = value;
			if (!value || mAsset) return;
			// a component added while inactive gets Awake on the first activation
			foreach (var c in mComponents.ToArray()) if (!c.mAwoken && !c.mDestroyed) EngineLoop.awake_(c);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (t != null && (object)GetComponent(t) == null) AddComponent(t);
			var c = addComponent_(type, null);
			if (mActive && !mAsset) EngineLoop.awake_(c);
			return c;
		}
		internal Component addComponent_(Type type, Component src)
		{
			Component c;
			Component.sOwner = this;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { throw e.InnerException ?? e; }
			finally { Component.sOwner = null; }
			c.mGameObject = this;
			if (src != null)
				foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
					if (!f.IsInitOnly) f.SetValue(c, f.GetValue(src));
			mComponents.Add(c);
			if (!mAsset) EngineLoop.register_(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in mComponents) if (c is T t) return t;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (var c in mComponents) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in mComponents) if (c is T t) list.Add(t);
			return list.ToArray();
		}

		/// <summary>
		/// Only a MeshFilter and a MeshRenderer are added; Unity's CreatePrimitive also attaches a
		/// matching collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var g = new GameObject(type.ToString());
			g.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
			g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
			return g;
		}

		// Instantiate: a new object with the template's transform and copies of its components
		internal GameObject clone_()
		{
			var g = new GameObject(name + "(Clone)", false);
			g.mActive = false;
			g.hideFlags = hideFlags;
			g.mTransform.position = mTransform.position;
			g.mTransform.rotation = mTransform.rotation;
			g.mTransform.localScale = mTransform.localScale;
			foreach (var c in mComponents) if (!(c is Transform)) g.addComponent_(c.GetType(), c);
			g.SetActive(mActive);
			return g;
		}
	}
}
