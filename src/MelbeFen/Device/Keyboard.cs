/*
 * Tracks seven keys as per-frame edge states so callers can tell a first press, a hold and a
 * release apart. Each key has a bound Unity KeyCode and a state, and update must run once per
 * frame: it polls Input.GetKey for each key and steps that key's state with onKey or offKey.
 * isTrig, isOn and isRelease then read those states until the next update.
 */
using System.Collections.Generic;
using UnityEngine;


namespace MelbeFen.Device
{
	public class Keyboard
	{
		/// <summary>
		/// States cycle once per update, and KEY_PUSH and KEY_RELEASE each last exactly one update
		/// while KEY_PRESS persists as long as the key is held.
		/// </summary>
		private enum KeyState
		{
			KEY_NONE,
			KEY_PUSH,
			KEY_PRESS,
			KEY_RELEASE,
		};

		public enum Key
		{
			Left,
			Right,
			Up,
			Down,
			Z,
			X,
			C,

			/// <summary>
			/// Count of real keys, and both lists are sized and filled to this many entries, so it
			/// is not a valid argument to the queries.
			/// </summary>
			InputKeyNum,
			// Names the game uses for the keys above; they come after InputKeyNum so the count stays 7.
			Jump = Z, Attack = X, Dash = C, A = Z, B = X, UP = Up, DOWN = Down, LEFT = Left, RIGHT = Right,
		};

		private List< KeyState > mKeyState = new List< KeyState >( (int)Key.InputKeyNum );
		private List< KeyCode >	mKeyCodes = new List< KeyCode >( (int)Key.InputKeyNum );

		public bool isTrig( Key key )
		{
			return mKeyState[ (int)key ] == KeyState.KEY_PUSH;
		}

		public bool isRelease( Key key )
		{
			return mKeyState[ (int)key ] == KeyState.KEY_RELEASE;
		}

		public bool isOn( Key key )
		{
			return mKeyState[ (int)key ] == KeyState.KEY_PUSH ||
				mKeyState[ (int)key ] == KeyState.KEY_PRESS;
		}

		public Keyboard()
		{
			for( int i = 0, e = (int)Key.InputKeyNum ; i < e ; i++ )
			{
				mKeyState.Add( KeyState.KEY_NONE );
			}

			// パッド・デフォルトキー設定
			mKeyCodes.Add( KeyCode.LeftArrow );
			// These Adds run in Key order (Left, Right, Up, Down, Z, X, C), so a new key needs its
			// enum entry and its Add at the same position.
			mKeyCodes.Add( KeyCode.RightArrow );
			mKeyCodes.Add( KeyCode.UpArrow );
			mKeyCodes.Add( KeyCode.DownArrow );
			mKeyCodes.Add( KeyCode.Z );
			mKeyCodes.Add( KeyCode.X );
			mKeyCodes.Add( KeyCode.C );
		}

		/// <summary>
		/// Rebinding keeps the key's current state, so the next update steps on from that state
		/// using the new code.
		/// </summary>
		public void setKey( Key key, KeyCode code )
		{
			mKeyCodes[ (int)key ] = code;
		}

		private bool isInput_( Key key )
		{
			return Input.GetKey( mKeyCodes[ (int)key ] );
		}


		//----------------------------------------------------------.
		// 更新.
		//----------------------------------------------------------.
		public void update()
		{
			if( isInput_( Key.Right ) )
			{
				updateOnKey_( Key.Right );
			}
			else
			{
				updateOffKey_( Key.Right );
			}

			if( isInput_( Key.Left ) )
			{
				updateOnKey_( Key.Left );
			}
			else
			{
				updateOffKey_( Key.Left );
			}

			if( isInput_( Key.Up ) )
			{
				updateOnKey_( Key.Up );
			}
			else
			{
				updateOffKey_( Key.Up );
			}

			if( isInput_( Key.Down ) )
			{
				updateOnKey_( Key.Down );
			}
			else
			{
				updateOffKey_( Key.Down );
			}

			if( isInput_( Key.Z ) )
			{
				updateOnKey_( Key.Z );
			}
			else
			{
				updateOffKey_( Key.Z );
			}

			if( isInput_( Key.X ) )
			{
				updateOnKey_( Key.X );
			}
			else
			{
				updateOffKey_( Key.X );
			}

			if( isInput_( Key.C ) )
			{
				updateOnKey_( Key.C );
			}
			else
			{
				updateOffKey_( Key.C );
			}
		}

		private void updateOnKey_( Key key )
		{
			mKeyState[ (int)key ] = onKey( mKeyState[ (int)key ] );
		}

		private void updateOffKey_( Key key )
		{
			mKeyState[ (int)key ] = offKey( mKeyState[ (int)key ] );
		}

		/// <summary>
		/// Example for a key held three frames and then let go: NONE, PUSH, PRESS, PRESS, then
		/// offKey gives RELEASE and then NONE. A re-press from RELEASE yields PUSH, so a quick
		/// second tap still triggers.
		/// </summary>
		private KeyState onKey( KeyState current_key )
		{
			switch( current_key )
			{
			case KeyState.KEY_NONE:		return KeyState.KEY_PUSH;
			case KeyState.KEY_PUSH:		return KeyState.KEY_PRESS;
			case KeyState.KEY_PRESS:	return KeyState.KEY_PRESS;
			case KeyState.KEY_RELEASE:	return KeyState.KEY_PUSH;
			}

			return KeyState.KEY_NONE;
		}

		private KeyState offKey( KeyState current_key )
		{
			switch( current_key )
			{
			case KeyState.KEY_NONE:		return KeyState.KEY_NONE;
			case KeyState.KEY_PUSH:		return KeyState.KEY_RELEASE;
			case KeyState.KEY_PRESS:	return KeyState.KEY_RELEASE;
			case KeyState.KEY_RELEASE:	return KeyState.KEY_NONE;
			}

			return KeyState.KEY_NONE;
		}
	};
}
