// Stand-in for the Unity engine: Object, the base of engine objects (destroyed state compares equal to null).
using System;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
		DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61,
	}

	public class Object
	{
		static int sNextId = 1;
		internal int mId = sNextId++;
		internal bool mDestroyed, mDestroyQueued;
		string mName = "";

		public virtual string name { get => mName; set => mName = value ?? ""; }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() => mId;

		// a destroyed object compares equal to null, like Unity's
		static bool compare_(Object a, Object b)
		{
			bool an = (object)a == null, bn = (object)b == null;
			if (an && bn) return true;
			if (bn) return a.mDestroyed;
			if (an) return b.mDestroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator ==(Object a, Object b) => compare_(a, b);
		public static bool operator !=(Object a, Object b) => !compare_(a, b);
		public static implicit operator bool(Object o) => !compare_(o, null);
		public override bool Equals(object other)
		{
			var o = other as Object;
			if ((object)o == null && other != null) return false;
			return compare_(this, o);
		}
		public override int GetHashCode() => mId;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) { EngineLoop.destroy_(obj); }
		/// <summary>
		/// Any GameObject is marked kept here, with no root check. Unity applies this only to root
		/// objects and warns for others.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			if (target is GameObject g) g.mKeep = true;
			else if (target is Component c && (object)c.mGameObject != null) c.mGameObject.mKeep = true;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			var o = Instantiate(original);
			var t = o is GameObject g ? g.transform : (o as Component)?.transform;
			if ((object)t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}
		public static Object Instantiate(Object original)
		{
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject g) return g.clone_();
			if (original is Component c) return c.mGameObject.clone_().mComponents[c.mGameObject.mComponents.IndexOf(c)];
			var o = original.copy_();
			o.name = original.name + "(Clone)";
			return o;
		}
		internal virtual Object copy_()
		{
			var o = (Object)MemberwiseClone();
			o.mId = sNextId++;
			o.mDestroyed = o.mDestroyQueued = false;
			return o;
		}
	}
}
