/*
 * Draws rectangle outlines with one LineRenderer per rectangle. addRect queues four corners and a
 * color in the inherited mVertex and mColor lists. createPrimitive_ builds a 12-point LineRenderer
 * on mMaterial, and setPrimitive_ writes one queued rectangle into it.
 */
using UnityEngine;

namespace MelbeFen.Primitive
{
	class RectDrawer : DrawerBase
	{
		protected override int getVertexNum_()
		{
			return 4;
		}

		public void addRect( Rect rect, Color color )
		{
			// xMin,yMin becomes tl and xMax,yMax becomes br, and the corner order here must match
			// how setPrimitive_ reads them: tl, tr, bl, br.
			addRect( new Vector3( rect.xMin, rect.yMin ),
				new Vector3( rect.xMax, rect.yMin ),
				new Vector3( rect.xMin, rect.yMax ),
				new Vector3( rect.xMax, rect.yMax ), color );
		}

		public void addRect( Vector3 tl, Vector3 tr, Vector3 bl, Vector3 br, Color color )
		{
			mVertex.Add( tl );
			mVertex.Add( tr );
			mVertex.Add( bl );
			mVertex.Add( br );
			mColor.Add( color );
		}

		protected override void createPrimitive_()
		{
			var obj = new GameObject( "PrimitiveRect" );
			var renderer = obj.AddComponent< LineRenderer >();
			renderer.positionCount = getVertexNum_() * 3;
			renderer.material	= mMaterial;

			mPrimitive.Add( obj );
		}

		protected override void setPrimitive_( int primitive_idx, int vertex_idx )
		{
			var col = mColor[ primitive_idx ];
			var renderer = mPrimitive[ primitive_idx ].GetComponent< LineRenderer >();
			var tl = mVertex[ vertex_idx ];
			var tr = mVertex[ vertex_idx + 1 ];
			var bl = mVertex[ vertex_idx + 2 ];
			var br = mVertex[ vertex_idx + 3 ];
			renderer.startColor = col;
			renderer.endColor = col;
			// The points form one strip, tl→tr→tl→tr→br→tr→br→bl→br→bl→tl→bl, running back and
			// forth along the top, right, bottom and left edges, and each is placed at z = 1.
			renderer.SetPosition( 0, new Vector3( tl.x, tl.y, 1 ) );
			renderer.SetPosition( 1, new Vector3( tr.x, tr.y, 1 ) );
			renderer.SetPosition( 2, new Vector3( tl.x, tl.y, 1 ) );
			renderer.SetPosition( 3, new Vector3( tr.x, tr.y, 1 ) );

			renderer.SetPosition( 4, new Vector3( br.x, br.y, 1 ) );
			renderer.SetPosition( 5, new Vector3( tr.x, tr.y, 1 ) );
			renderer.SetPosition( 6, new Vector3( br.x, br.y, 1 ) );
			renderer.SetPosition( 7, new Vector3( bl.x, bl.y, 1 ) );

			renderer.SetPosition( 8, new Vector3( br.x, br.y, 1 ) );
			renderer.SetPosition( 9, new Vector3( bl.x, bl.y, 1 ) );
			renderer.SetPosition( 10, new Vector3( tl.x, tl.y, 1 ) );
			renderer.SetPosition( 11, new Vector3( bl.x, bl.y, 1 ) );
		}

	};
};
