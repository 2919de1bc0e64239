using System.Globalization;
using UnityEngine;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// Vector2の入力欄：x in the given rect, y in the same rect shifted right by its width.
	/// </summary>
	public class Vector2InputBox : InputBoxBase< Vector2 >
	{
		public Vector2InputBox() : base( 2 ){}

		protected override string toText_( Vector2 value, int idx )
		{
			return ( idx == 0 ? value.x : value.y ).ToString( CultureInfo.InvariantCulture );
		}

		protected override bool parse_( string[] text, out Vector2 value )
		{
			float x, y;
			if( float.TryParse( text[ 0 ], NumberStyles.Float, CultureInfo.InvariantCulture, out x )
				&& float.TryParse( text[ 1 ], NumberStyles.Float, CultureInfo.InvariantCulture, out y ) )
			{
				value = new Vector2( x, y );
				return true;
			}
			value = Vector2.zero;
			return false;
		}
	}
}
