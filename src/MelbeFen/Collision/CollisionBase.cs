/*
 * A standalone collision shape with a position and size that can follow a parent GameObject at an
 * offset. update refreshes Position from the parent, so it should run before checks. Shape is
 * never assigned, so it stays cCircle, and checkCollision returns false for any other pair.
 */
using UnityEngine;

namespace MelbeFen.Collision
{
	public class CollisionBase
	{
		public enum ShapeId
		{
			cCircle,
		};

		public Vector2 Size {get; protected set;}
		public ShapeId Shape {get; protected set;}
		public Vector3 Position {get; protected set;}

		public GameObject Parent {get;set;}
		public Vector3 ParentOffset {get;set;}

		public CollisionBase(Vector3 pos, float size)
		{
			// Both size components get the same value.
			init_(pos, new Vector2(size, size));
		}
		public CollisionBase(Vector3 pos, Vector2 size)
		{
			init_(pos, size);
		}

		void init_(Vector3 init_pos, Vector2 size)
		{
			Position = init_pos;
			Size = size;

			Parent = null;
		}


		public virtual void update()
		{
			if(Parent != null)
			{
				// Without a Parent, Position keeps its constructor value.
				Position = Parent.transform.position+ParentOffset;
			}

			debugDraw_();	
		}


		public virtual void debugDraw_()
		{
			switch(Shape)
			{
				case ShapeId.cCircle:
					DebugDraw.AddSphere(Position, Size.x, new Color(1,0,0,0.25f));
				break;
			}
		}

		public static bool checkCollision(CollisionBase source, CollisionBase target)
		{
			switch(source.Shape)
			{
				case ShapeId.cCircle:
					switch(target.Shape)
					{
						case ShapeId.cCircle:
							Vector3 v2 = source.Position - target.Position;
							float len = v2.magnitude;
							// For example, sizes 1 and 2 with centres 2.5 apart give 3 > 2.5,
							// which counts as a hit.
							if(source.Size.x + target.Size.y > len)
							{
								return true;
							}
						break;
					}
				break;
			}

			return false;
		}
	}
}
