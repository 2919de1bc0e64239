/*
 * Single-field integer input box; its text is formatted and parsed with the current culture,
 * unlike the float box's invariant one.
 */
namespace MelbeFen.ToolBase
{
	/// <summary>
	/// 整数の入力欄
	/// </summary>
	public class IntInputBox : InputBoxBase< int >
	{
		public IntInputBox() : base( 1 ){}

		protected override string toText_( int value, int idx )
		{
			return value.ToString();
		}

		protected override bool parse_( string[] text, out int value )
		{
			return int.TryParse( text[ 0 ], out value );
		}
	}
}
