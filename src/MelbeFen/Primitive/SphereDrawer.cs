/*
 * Draws solid spheres, keeping each queued radius in mRadius beside the inherited center and color
 * lists and placing one built-in sphere per entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MelbeFen.Primitive
{
	class SphereDrawer : DrawerBase
	{
		private List< float > mRadius = new List< float >();
		protected override void clear_()
		{
			mRadius.Clear();
		}
		protected override int getVertexNum_()
		{
			return 1;
		}

		public void addSphere( Vector3 p, float radius, Color color )
		{
			mVertex.Add( p );
			mColor.Add( color );
			mRadius.Add( radius );
		}

		protected override void createPrimitive_()
		{
			var sphere = GameObject.CreatePrimitive( PrimitiveType.Sphere );
			sphere.name = "PrimitiveSphere";
			sphere.GetComponent< Renderer >().material = mMaterial;
			mPrimitive.Add( sphere );
		}

		protected override void setPrimitive_( int primitive_idx, int vertex_idx )
		{
			var col = mColor[ primitive_idx ];
			var sphere = mPrimitive[ primitive_idx ];
			var r = mRadius[ primitive_idx ];
			// Unity's built-in sphere has a diameter of 1, so the scale is twice the radius, and a
			// radius of 3 gives a scale of 6.
			sphere.transform.localScale = Vector3.one * r * 2f;
			sphere.GetComponent< Renderer >().material.color = col;

			sphere.transform.position = mVertex[ vertex_idx ];
		}
	};
};
