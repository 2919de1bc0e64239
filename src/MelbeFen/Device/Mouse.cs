/*
 * Keeps a per-frame snapshot of the pointer in game space and in top-left-origin screen
 * coordinates, plus press-and-drag tracking for the left, right and middle buttons. Initialize
 * must run once before any button query, since it creates the three Info records indexed by button
 * number. Update, called once per frame, shifts the current positions into the previous ones and
 * reads new ones through RootSystem.Camera. It then feeds each button's down, held and up events
 * into that button's Info. The drag queries read this cached state, while IsPushMouse,
 * IsPressMouse and IsReleaseMouse ask Unity directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace MelbeFen.Device
{
	public class Mouse
	{
		public const int Left = 0;
		public const int Right = 1;
		public const int Middle = 2;

		/// <summary>
		/// Drag state for one button, and push, press and release read the outer Mouse.Position, so
		/// they see the position Update has just computed.
		/// </summary>
		private class Info
		{
			public Vector3	PreClickPos;

			private bool mIsDrag = false;

			/// <summary>
			/// DragStartPos and DragEndPos keep their last values after release, so GetDragVector
			/// still returns the finished drag until the next push.
			/// </summary>
			public Vector3	DragStartPos = Math.InvalidVector3;
			public Vector3	DragEndPos = Math.InvalidVector3;
			public bool	IsEndDrag = false;

			/// <summary>
			/// A drag counts only while the button is held and the end has moved at least threshold
			/// world units from the start.
			/// </summary>
			public bool isDrag( float threshold = 1f )
			{
				if( false == mIsDrag )
				{
					return false;
				}

				if( getDragVector().magnitude < threshold )
				{
					return false;
				}
				return true;
			}

			public Vector3 getDragVector()
			{
				return DragEndPos - DragStartPos;
			}

			public void push()
			{
				mIsDrag = true;
				PreClickPos = Position;
				DragStartPos = Position;
			}

			public void press()
			{
				DragEndPos = Position;
			}

			/// <summary>
			/// IsEndDrag is set only when the drag reached the default threshold of 1, whatever
			/// threshold callers pass to IsDrag, and Update clears it on its next call, so it is
			/// true for one frame.
			/// </summary>
			public void release()
			{
				if( false == isDrag() )
				{
					mIsDrag = false;
					return;
				}

				mIsDrag = false;
				IsEndDrag = true;
			}
		};

		private static List< Info > mInfo = new List< Info >();

		public static Vector3 Position;
		public static Vector3 PrePosition;
		public static Vector3 ScreenPosition;
		public static Vector3 PreScreenPosition;

		public static Vector2 getMousePos()
		{
			return new Vector2( UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y );
		}

		public static Vector2 getMousePosScreen()
		{
			// Flips y to a top-left origin, so with a pixelHeight of 600 and a mouse y of 100 this
			// returns 500.
			return new Vector2( UnityEngine.Input.mousePosition.x, RootSystem.Camera.pixelHeight - UnityEngine.Input.mousePosition.y );
		}

		public static Vector2 getMousePosGameSpace()
		{
			Vector3 pos = RootSystem.Camera.ScreenToWorldPoint( UnityEngine.Input.mousePosition );
			return new Vector2( pos.x, pos.y );
		}

		//----------------------------------------------------------.
		// マウスの前移動量を返す.
		//----------------------------------------------------------.
		static public Vector3 GetMove()
		{
			// Movement between the last two Update calls, and since PrePosition starts at zero,
			// after the first Update this equals the whole position.
			return Position - PrePosition;
		}

		//----------------------------------------------------------.
		// マウスの前移動量をスクリーン座標で返す.
		//----------------------------------------------------------.
		static public Vector3 GetScreenMove()
		{
			return ScreenPosition - PreScreenPosition;
		}

		//----------------------------------------------------------.
		// ドラッグ中であるか.
		//----------------------------------------------------------.
		static public bool IsDrag( int button, float threshold = 1f )
		{
			return mInfo[ button ].isDrag( threshold );
		}

		//----------------------------------------------------------.
		// ドラッグした方向を返す.
		//----------------------------------------------------------.
		static public Vector3 GetDragVector( int button )
		{
			return mInfo[ button ].getDragVector();
		}

		static public Vector3 GetPreClickPos( int button )
		{
			return mInfo[ button ].PreClickPos;
		}

		//----------------------------------------------------------.
		// ドラッグの始点.
		//----------------------------------------------------------.
		static public Vector3 GetDragStartPos( int button )
		{
			return mInfo[ button ].DragStartPos;
		}

		//----------------------------------------------------------.
		// ドラッグの終点.
		//----------------------------------------------------------.
		static public Vector3 GetDragEndPos( int button )
		{
			return mInfo[ button ].DragEndPos;
		}

		//----------------------------------------------------------.
		// ドラッグの終端.
		//----------------------------------------------------------.
		static public bool IsEndDrag( int button )
		{
			return mInfo[ button ].IsEndDrag;
		}


		//----------------------------------------------------------.
		// マウスのボタンがトリガされているか.
		//----------------------------------------------------------.
		static public bool IsPushMouse( int button )
		{
			return UnityEngine.Input.GetMouseButtonDown( button );
		}

		//----------------------------------------------------------.
		// マウスのボタンが押されているか.
		//----------------------------------------------------------.
		static public bool IsPressMouse( int button )
		{
			return UnityEngine.Input.GetMouseButton( button );
		}

		//----------------------------------------------------------.
		// マウスのボタンが放されているか.
		//----------------------------------------------------------.
		static public bool IsReleaseMouse( int button )
		{
			return UnityEngine.Input.GetMouseButtonUp( button );
		}

		//----------------------------------------------------------.
		// 初期化.
		//----------------------------------------------------------.
		public static void Initialize()
		{
			for( int i = 0 ; i < 3 ; i++ )
			{
				mInfo.Add( new Info() );
			}
		}

		//----------------------------------------------------------.
		// 更新.
		//----------------------------------------------------------.
		public static void Update()
		{
			PrePosition = Position;
			PreScreenPosition = ScreenPosition;
			Position = getMousePosGameSpace();
			ScreenPosition = getMousePosScreen();

			for( int i = 0 ; i < 3 ; i++ )
			{
				mInfo[ i ].IsEndDrag = false;

				// On the down frame GetMouseButton is also true, so push and press both run and
				// DragEndPos equals DragStartPos, giving a zero drag vector until the pointer
				// moves.
				if( IsPushMouse( i ) )
				{
					mInfo[ i ].push();
				}

				if( IsPressMouse( i ) )
				{
					mInfo[ i ].press();
				}

				if( IsReleaseMouse( i ) )
				{
					mInfo[ i ].release();
				}
			}
		}
	};
};
//end namespace MelbeFen
