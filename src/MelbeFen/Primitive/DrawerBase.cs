using UnityEngine;
using System.Collections.Generic;

namespace MelbeFen.Primitive
{
	/// <summary>
	/// Collects entries during a frame and shows them in update: one primitive object per entry
	/// (getVertexNum_() vertices and one colour each), more made as needed and the rest hidden.
	/// The lists are cleared after every update, so entries must be added again each frame.
	/// </summary>
	abstract class DrawerBase
	{
		protected List< Vector3 > mVertex = new List< Vector3 >();
		protected List< Color > mColor = new List< Color >();
		protected List< GameObject > mPrimitive = new List< GameObject >();
		// Sprites/Default takes both the vertex colours of the lines and the material colour of the
		// spheres, with alpha.
		protected Material mMaterial = new Material( Shader.Find( "Sprites/Default" ) );

		protected abstract int getVertexNum_();
		protected abstract void createPrimitive_();
		protected abstract void setPrimitive_( int primitive_idx, int vertex_idx );
		protected virtual void clear_() {}

		/// <summary>
		/// 更新（毎フレーム）
		/// </summary>
		public void update()
		{
			int num = mVertex.Count / getVertexNum_();
			while( mPrimitive.Count < num )
			{
				createPrimitive_();
				UnityEngine.Object.DontDestroyOnLoad( mPrimitive[ mPrimitive.Count - 1 ] );
			}

			for( int i = 0; i < mPrimitive.Count; i++ )
			{
				mPrimitive[ i ].SetActive( i < num );
				if( i < num )
				{
					setPrimitive_( i, i * getVertexNum_() );
				}
			}

			mVertex.Clear();
			mColor.Clear();
			clear_();
		}
	};
};
