using UnityEngine;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// ツールウィンドウの基底：draws one GUI window titled getName() whose content is calcWindow().
	/// The window is sized each frame from the rects passed to addGUIRect_ between clearGUIRect_
	/// and applyGUIRect_.
	/// </summary>
	public class ToolWindow : MonoBehaviour
	{
		private static int sWindowNum = 0;
		private const float cMargin = 10.0f;

		protected Rect mWindowRect;
		private int mWindowId;
		private Vector2 mGUIMax;	// 追加された矩形の右下（ウィンドウ内座標）

		/// <summary>
		/// 初期化
		/// </summary>
		public void initialize()
		{
			mWindowId = sWindowNum++;
			mWindowRect = new Rect( 10.0f, 10.0f, 200.0f, 100.0f );
		}

		/// <summary>
		/// ツール名の取得
		/// </summary>
		public virtual string getName(){ return ""; }

		/// <summary>
		/// ウィンドウの中身（ウィンドウ内座標）
		/// </summary>
		public virtual void calcWindow(){}

		protected void clearGUIRect_()
		{
			mGUIMax = Vector2.zero;
		}

		protected Rect addGUIRect_( Vector2 pos, Vector2 size )
		{
			Rect rect = new Rect( pos, size );
			mGUIMax.x = Mathf.Max( mGUIMax.x, rect.xMax );
			mGUIMax.y = Mathf.Max( mGUIMax.y, rect.yMax );
			return rect;
		}

		protected void applyGUIRect_()
		{
			mWindowRect.width = mGUIMax.x + cMargin;
			mWindowRect.height = mGUIMax.y + cMargin;
		}

		/// <summary>
		/// カーソルがウィンドウの上にあるか
		/// </summary>
		public bool isMouseOver()
		{
			return mWindowRect.Contains( Device.Mouse.getMousePosScreen() );
		}

		void OnGUI()
		{
			// GUI.Window gives back the rect passed in (moved by a drag), so only its position is
			// taken and the size set by applyGUIRect_ is kept.
			mWindowRect.position = GUI.Window( mWindowId, mWindowRect, windowFunc_, getName() ).position;
		}

		private void windowFunc_( int id )
		{
			calcWindow();
		}
	}
}
