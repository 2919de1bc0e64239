using UnityEngine;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// Shared part of the input boxes: one text field per component, laid side by side. The value
	/// is taken from the text when Return is pressed while one of the fields has focus; setValue
	/// leaves the text alone while focused, so what is being typed is kept.
	/// </summary>
	public abstract class InputBoxBase< T >
	{
		private static int sBoxNum = 0;

		private string[] mName;
		private string[] mText;
		private T mValue;

		protected InputBoxBase( int field_num )
		{
			int id = sBoxNum++;
			mName = new string[ field_num ];
			mText = new string[ field_num ];
			for( int i = 0; i < field_num; i++ )
			{
				mName[ i ] = "InputBox" + id + "_" + i;
				mText[ i ] = toText_( mValue, i );
			}
		}

		protected abstract string toText_( T value, int idx );
		protected abstract bool parse_( string[] text, out T value );

		/// <summary>
		/// 入力欄の描画。値が入力されたフレームだけ true
		/// </summary>
		public bool update( Rect rect, int maxLength )
		{
			for( int i = 0; i < mText.Length; i++ )
			{
				GUI.SetNextControlName( mName[ i ] );
				mText[ i ] = GUI.TextField( new Rect( rect.x + rect.width * i, rect.y, rect.width, rect.height ), mText[ i ], maxLength );
			}

			T value;
			if( Input.GetKeyDown( KeyCode.Return ) && isFocused_() && parse_( mText, out value ) )
			{
				mValue = value;
				return true;
			}
			return false;
		}

		public T getValue(){ return mValue; }

		public void setValue( T value )
		{
			mValue = value;
			if( isFocused_() )
			{
				return;
			}
			for( int i = 0; i < mText.Length; i++ )
			{
				mText[ i ] = toText_( value, i );
			}
		}

		private bool isFocused_()
		{
			return System.Array.IndexOf( mName, GUI.GetNameOfFocusedControl() ) >= 0;
		}
	}
}
