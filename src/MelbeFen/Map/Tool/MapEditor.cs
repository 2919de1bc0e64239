using UnityEngine;
using System.Collections.Generic;
using System.IO;

using MelbeFen;
using MelbeFen.Basis;
using MelbeFen.Device;
using MelbeFen.Map;

namespace MelbeFen.Map.Tool
{
	/// <summary>
	/// ツール：マップエディタ本体
	/// Selects, moves, places, deletes, saves and loads tiles and floors while it exists;
	/// Escape closes it.
	/// </summary>
	public class MapEditor : MonoBehaviour
	{
		/// <summary>
		/// 編集モード
		/// </summary>
		public enum EditMode
		{
			cTile,
			cFloor,
		}

		/// <summary>
		/// 選択した床の端点
		/// </summary>
		public class FloorInfo
		{
			public Floor mFloor;
			public Point mPoint;
			public enum Point
			{
				Root,	// 始点
				Tip,	// 終点
			}
		}

		// 定数
		const float cPickRange = 16.0f;	// 床の端点を選択できる距離

		// 外部アクセス許可
		public static MapEditor instance;
		public EditMode CurrentEditMode = EditMode.cTile;

		private List<Tile> mSelectedTile = new List<Tile>();
		private List<FloorInfo> mSelectedFloor = new List<FloorInfo>();
		private bool mPreIsDraw;
		private InformationWindow mWindow;
		private bool mIsWindowPress;	// 左ボタンをウィンドウの上で押した

		// 設置するタイル
		private string mCurrentPath = null;
		private int mCurrentNum = 1;
		private Vector2 mCurrentCenter = Vector2.zero;

		/// <summary>
		/// 選択中の床の端点の取得
		/// </summary>
		public List<FloorInfo> getSelectedFloor(){ return mSelectedFloor;}

		/// <summary>
		/// 選択中の床の取得（重複なし）
		/// </summary>
		public List<Floor> getSelectedFloorObject()
		{
			List<Floor> floor_list = new List<Floor>();
			foreach( FloorInfo info in mSelectedFloor)
			{
				if( floor_list.IndexOf( info.mFloor) < 0){ floor_list.Add( info.mFloor);}
			}
			return floor_list;
		}

		/// <summary>
		/// 選択中のタイルの取得
		/// </summary>
		public List<Tile> getSelectedTile(){ return mSelectedTile;}

		/// <summary>
		/// 設置するタイルの設定
		/// The sprite joins the sprite list when missing, so the placed tile's getIndex() works
		/// for saving.
		/// </summary>
		public void setCurrentTile( string path, int num, Vector2 center)
		{
			TileMgr tile_mgr = MapMgr.instance.TileMgr;
			if( tile_mgr.getSpriteIndex( Crypt.getHash( path)) < 0)
			{
				tile_mgr.addSprite( new TileMgr.TileSpriteInfo( path, num, center));
			}
			mCurrentPath = path;
			mCurrentNum = num;
			mCurrentCenter = center;
		}

		/// <summary>
		/// 開始処理
		/// </summary>
		void Awake()
		{
			instance = this;

			// The window sits on the same object, so it goes away together with the editor.
			mWindow = gameObject.AddComponent<InformationWindow>();

			// 選択範囲の表示のためデバッグ描画を有効にする
			mPreIsDraw = DebugDraw.IsDraw;
			DebugDraw.IsDraw = true;

			List<TileMgr.TileSpriteInfo> sprite_list = MapMgr.instance.TileMgr.getTileSpriteInfo();
			if( sprite_list.Count > 0)
			{
				TileMgr.TileSpriteInfo info = sprite_list[0];
				setCurrentTile( info.getPath(), info.getNum(), info.getTexture().Center);
			}
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		void OnDestroy()
		{
			if( instance == this){ instance = null;}
			DebugDraw.IsDraw = mPreIsDraw;
		}

		/// <summary>
		/// 毎フレーム処理
		/// </summary>
		void Update()
		{
			bool ctrl = Input.GetKey( KeyCode.LeftControl) || Input.GetKey( KeyCode.RightControl);

			// キー操作
			if( Input.GetKeyDown( KeyCode.Escape))
			{
				Destroy( gameObject);
				return;
			}
			if( Input.GetKeyDown( KeyCode.Tab))
			{
				CurrentEditMode = ( CurrentEditMode == EditMode.cTile) ? EditMode.cFloor : EditMode.cTile;
			}
			if( Input.GetKeyDown( KeyCode.Insert)){ loadSprite_();}
			if( Input.GetKeyDown( KeyCode.Delete)){ deleteSelected_();}
			if( Input.GetKeyDown( KeyCode.F2) || ( ctrl && Input.GetKeyDown( KeyCode.S))){ saveMap_();}
			if( Input.GetKeyDown( KeyCode.F3) || ( ctrl && Input.GetKeyDown( KeyCode.L))){ loadMap_();}

			// 左ボタン：選択と移動（ウィンドウの上で押した時はウィンドウの操作）
			if( Mouse.IsPushMouse( Mouse.Left))
			{
				mIsWindowPress = mWindow.isMouseOver();
				if( mIsWindowPress == false){ select_();}
			}
			else if( mIsWindowPress == false && Mouse.IsPressMouse( Mouse.Left) && Mouse.IsDrag( Mouse.Left))
			{
				moveSelected_( Mouse.GetMove());
			}

			// 右ボタン：設置
			switch( CurrentEditMode)
			{
			case EditMode.cTile:
				if( Mouse.IsPushMouse( Mouse.Right)){ placeTile_();}
				break;
			case EditMode.cFloor:
				if( Mouse.IsReleaseMouse( Mouse.Right))
				{
					Vector3 start = Mouse.GetDragStartPos( Mouse.Right);
					MapMgr.instance.FloorMgr.entryFloor( start, Mouse.Position - start);
				}
				break;
			}

			drawSelected_();
		}

		/// <summary>
		/// カーソル位置の物を選択する
		/// </summary>
		private void select_()
		{
			bool shift = Input.GetKey( KeyCode.LeftShift) || Input.GetKey( KeyCode.RightShift);
			Vector3 pos = Mouse.Position;

			switch( CurrentEditMode)
			{
			case EditMode.cTile:
				{
					// The list is sorted topmost first, so the first hit is the one on top.
					Tile hit = null;
					foreach( Tile tile in MapMgr.instance.TileMgr.getTileListSortByDrawOrder())
					{
						if( tile.contain( pos)){ hit = tile; break;}
					}
					if( hit == null || shift == false){ clearSelect_();}
					if( hit != null && mSelectedTile.IndexOf( hit) < 0){ mSelectedTile.Add( hit);}
				}
				break;
			case EditMode.cFloor:
				{
					// With Shift, points already selected are skipped, so a joint shared by two
					// floors can be picked one end after the other.
					FloorInfo hit = null;
					float nearest = cPickRange;
					foreach( Floor floor in MapMgr.instance.FloorMgr.getFloorList())
					{
						for( FloorInfo.Point point = FloorInfo.Point.Root; point <= FloorInfo.Point.Tip; point++)
						{
							FloorInfo info = new FloorInfo();
							info.mFloor = floor;
							info.mPoint = point;
							Vector2 diff = getFloorPoint_( info) - pos;
							if( diff.magnitude <= nearest && ( shift == false || isSelected_( info) == false))
							{
								hit = info;
								nearest = diff.magnitude;
							}
						}
					}
					if( hit == null || shift == false){ clearSelect_();}
					if( hit != null && isSelected_( hit) == false){ mSelectedFloor.Add( hit);}
				}
				break;
			}
		}

		/// <summary>
		/// 選択の解除
		/// </summary>
		private void clearSelect_()
		{
			mSelectedTile.Clear();
			mSelectedFloor.Clear();
		}

		/// <summary>
		/// 床の端点が選択済みか
		/// </summary>
		private bool isSelected_( FloorInfo info)
		{
			foreach( FloorInfo sel in mSelectedFloor)
			{
				if( sel.mFloor == info.mFloor && sel.mPoint == info.mPoint){ return true;}
			}
			return false;
		}

		/// <summary>
		/// 床の端点の座標
		/// </summary>
		private Vector3 getFloorPoint_( FloorInfo info)
		{
			if( info.mPoint == FloorInfo.Point.Root){ return info.mFloor.getPosition();}
			return info.mFloor.getPosition() + info.mFloor.getScaledVector();
		}

		/// <summary>
		/// 選択中の物を移動する
		/// </summary>
		private void moveSelected_( Vector3 move)
		{
			foreach( Tile tile in mSelectedTile)
			{
				tile.Position += move;
			}
			foreach( FloorInfo info in mSelectedFloor)
			{
				switch( info.mPoint)
				{
				case FloorInfo.Point.Root:
					// The start moves and the vector shrinks by the same amount, so the tip stays.
					info.mFloor.transform.position += move;
					info.mFloor.setVector( info.mFloor.getScaledVector() - move);
					break;
				case FloorInfo.Point.Tip:
					info.mFloor.setVector( info.mFloor.getScaledVector() + move);
					break;
				}
			}
		}

		/// <summary>
		/// 選択範囲の表示
		/// </summary>
		private void drawSelected_()
		{
			foreach( Tile tile in mSelectedTile)
			{
				DebugDraw.AddRect( tile.getTL(), tile.getTR(), tile.getBL(), tile.getBR(), Color.green);
			}
			foreach( FloorInfo info in mSelectedFloor)
			{
				// 床：線分を囲む細い矩形
				Vector3 root = info.mFloor.getPosition();
				Vector3 tip = root + info.mFloor.getScaledVector();
				Vector3 n = info.mFloor.getNormal() * 2.0f;
				DebugDraw.AddRect( root - n, tip - n, root + n, tip + n, Color.yellow);

				// 端点：選ばれた側の小さな矩形
				Vector3 pos = getFloorPoint_( info);
				Vector3 x = new Vector3( 6.0f, 0.0f, 0.0f);
				Vector3 y = new Vector3( 0.0f, 6.0f, 0.0f);
				DebugDraw.AddRect( pos - x + y, pos + x + y, pos - x - y, pos + x - y, Color.red);
			}
		}

		/// <summary>
		/// 現在のタイルをカーソル位置に設置する
		/// </summary>
		private void placeTile_()
		{
			if( mCurrentPath == null){ return;}

			// A map load may have replaced the sprite list; this puts the sprite back when missing.
			setCurrentTile( mCurrentPath, mCurrentNum, mCurrentCenter);

			Tile tile = Tile.Create().AddComponent<Tile>();
			tile.loadImage( mCurrentPath, mCurrentNum, mCurrentCenter);
			MapMgr.instance.TileMgr.entryTile( tile, Mouse.Position);
		}

		/// <summary>
		/// 選択中の物を削除する
		/// </summary>
		private void deleteSelected_()
		{
			foreach( Tile tile in mSelectedTile)
			{
				MapMgr.instance.TileMgr.deleteTile( tile);
			}
			// Each floor once, even when both of its ends are selected.
			foreach( Floor floor in getSelectedFloorObject())
			{
				MapMgr.instance.FloorMgr.deleteFloor( floor);
			}
			clearSelect_();
		}

		/// <summary>
		/// スプライトの追加
		/// </summary>
		private void loadSprite_()
		{
			if( RootSystem.OpenLoadFileDialog == null){ return;}
			List<string> path_list = RootSystem.OpenLoadFileDialog( "Sprite (*.spr)|*.spr");
			foreach( string path in path_list)
			{
				MapMgr.instance.TileMgr.addSprite( new TileMgr.TileSpriteInfo( path, 1, Vector2.zero));
			}
			if( path_list.Count > 0)
			{
				setCurrentTile( path_list[ path_list.Count - 1], 1, Vector2.zero);
			}
		}

		/// <summary>
		/// マップの保存
		/// .mapdata holds the scroll limits in the form MapMgr.loadData reads; floors, tiles and
		/// the sprite list go to files beside it that differ only in extension.
		/// </summary>
		private void saveMap_()
		{
			if( RootSystem.OpenSaveFileDialog == null){ return;}
			List<string> path_list = RootSystem.OpenSaveFileDialog( "Map (*.mapdata)|*.mapdata");
			if( path_list.Count == 0){ return;}
			string path = path_list[0];

			// ルートパラメータ
			BinaryData data = new BinaryData();
			data.writeUnSigned1byte( (int)MapMgr.RootParam.cScrollLimit);
			data.writeUnSigned4byte( (uint)( CameraSetting.ScrollMax.x * MapMgr.cPrecision));
			data.writeUnSigned4byte( (uint)( CameraSetting.ScrollMax.y * MapMgr.cPrecision));
			data.writeUnSigned4byte( (uint)( CameraSetting.ScrollMin.x * MapMgr.cPrecision));
			data.writeUnSigned4byte( (uint)( CameraSetting.ScrollMin.y * MapMgr.cPrecision));
			data.save( path);

			// 床
			data = new BinaryData();
			MapMgr.instance.FloorMgr.saveData( ref data);
			data.save( Path.ChangeExtension( path, "floor"));

			// タイル
			data = new BinaryData();
			MapMgr.instance.TileMgr.saveData( ref data);
			data.save( Path.ChangeExtension( path, "tile"));

			// スプライトリスト
			MapMgr.instance.TileMgr.saveSpriteList( Path.ChangeExtension( path, "sprlist"));
		}

		/// <summary>
		/// マップの読み込み
		/// </summary>
		private void loadMap_()
		{
			if( RootSystem.OpenLoadFileDialog == null){ return;}
			List<string> path_list = RootSystem.OpenLoadFileDialog( "Map (*.mapdata)|*.mapdata");
			if( path_list.Count == 0){ return;}

			MapMgr.instance.loadData( path_list[0]);
			// The old tiles and floors are destroyed by the load.
			clearSelect_();
		}
	};
}
