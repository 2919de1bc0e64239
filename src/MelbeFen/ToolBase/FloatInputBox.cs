/*
 * Single-field float input: text is written and parsed with the invariant culture, so a dot is the
 * decimal separator on any system locale.
 */
using System.Globalization;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// 実数の入力欄
	/// </summary>
	public class FloatInputBox : InputBoxBase< float >
	{
		public FloatInputBox() : base( 1 ){}

		protected override string toText_( float value, int idx )
		{
			return value.ToString( CultureInfo.InvariantCulture );
		}

		protected override bool parse_( string[] text, out float value )
		{
			return float.TryParse( text[ 0 ], NumberStyles.Float, CultureInfo.InvariantCulture, out value );
		}
	}
}
