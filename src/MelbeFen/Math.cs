using UnityEngine;

namespace MelbeFen
{
	/// <summary>
	/// Math helpers; angles are in degrees, counter-clockwise from +x with y up.
	/// </summary>
	public static class Math
	{
		/// <summary>
		/// Marks a point not set yet. float.MaxValue rather than infinity, so two invalid points
		/// still subtract to zero and compare equal.
		/// </summary>
		public static readonly Vector3 InvalidVector3 = new Vector3( float.MaxValue, float.MaxValue, float.MaxValue );

		public static float dotProduct( Vector3 a, Vector3 b )
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		/// <summary>
		/// True when segments a0-a1 and b0-b1 cross in x/y; hit is then the crossing point on
		/// a0-a1. Parallel segments never cross.
		/// </summary>
		public static bool getCrossPoint( ref Vector3 hit, Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1 )
		{
			Vector3 da = a1 - a0;
			Vector3 db = b1 - b0;
			Vector3 d0 = b0 - a0;
			float cross = da.x * db.y - da.y * db.x;
			if( cross == 0.0f )
			{
				return false;
			}
			// t runs along a0-a1, u along b0-b1; both in 0..1 when the segments meet.
			float t = ( d0.x * db.y - d0.y * db.x ) / cross;
			float u = ( d0.x * da.y - d0.y * da.x ) / cross;
			if( t < 0.0f || t > 1.0f || u < 0.0f || u > 1.0f )
			{
				return false;
			}
			hit = a0 + da * t;
			return true;
		}

		/// <summary>
		/// Per-component product.
		/// </summary>
		public static Vector2 mul( Vector2 a, Vector2 b )
		{
			return new Vector2( a.x * b.x, a.y * b.y );
		}

		public static float point_direction( Vector2 from, Vector2 to )
		{
			return Mathf.Atan2( to.y - from.y, to.x - from.x ) * Mathf.Rad2Deg;
		}

		public static float lengthdir_x( float len, float deg )
		{
			return len * Mathf.Cos( deg * Mathf.Deg2Rad );
		}

		public static float lengthdir_y( float len, float deg )
		{
			return len * Mathf.Sin( deg * Mathf.Deg2Rad );
		}

		/// <summary>
		/// The angle mirrored left-right, for the other facing (e.g. -10 gives 190).
		/// </summary>
		public static float reverseAngle( float deg )
		{
			return 180.0f - deg;
		}

		/// <summary>
		/// One value or a min..max range; getValue() picks at random, getValue(t) interpolates.
		/// </summary>
		public class MinMaxFloat
		{
			private float mMin;
			private float mMax;

			public MinMaxFloat( float v ) : this( v, v ) {}
			public MinMaxFloat( float min, float max )
			{
				mMin = min;
				mMax = max;
			}

			public float getValue()
			{
				return getValue( Random.Range( 0.0f, 1.0f ) );
			}

			public float getValue( float t )
			{
				return Mathf.Lerp( mMin, mMax, t );
			}
		}

		public class MinMaxVector3
		{
			private Vector3 mMin;
			private Vector3 mMax;

			public MinMaxVector3( Vector3 v ) : this( v, v ) {}
			public MinMaxVector3( Vector3 min, Vector3 max )
			{
				mMin = min;
				mMax = max;
			}

			/// <summary>
			/// Each axis picked on its own.
			/// </summary>
			public Vector3 getValue()
			{
				return new Vector3( Mathf.Lerp( mMin.x, mMax.x, Random.Range( 0.0f, 1.0f ) ),
					Mathf.Lerp( mMin.y, mMax.y, Random.Range( 0.0f, 1.0f ) ),
					Mathf.Lerp( mMin.z, mMax.z, Random.Range( 0.0f, 1.0f ) ) );
			}

			public Vector3 getValue( float t )
			{
				return Vector3.Lerp( mMin, mMax, t );
			}

			/// <summary>
			/// One pick for all axes, so the proportions between axes stay.
			/// </summary>
			public Vector3 getValueKeepScale()
			{
				return getValue( Random.Range( 0.0f, 1.0f ) );
			}
		}

		public class MinMaxColor
		{
			private Color mMin;
			private Color mMax;

			public MinMaxColor( Color c ) : this( c, c ) {}
			public MinMaxColor( Color min, Color max )
			{
				mMin = min;
				mMax = max;
			}

			public Color getValue( float t )
			{
				return Color.Lerp( mMin, mMax, t );
			}
		}
	}
}
