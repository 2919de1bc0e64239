/*
 * Draws a detail panel that edits whatever the map editor has selected: in floor mode the start
 * and end points and the pass-through flag of the selected floors, and in tile mode the tile
 * parameters, four wind slots, a texture preview and the sprite centre. Each frame calcWindow
 * clears the registered GUI rectangles, lets the current mode's editor register and draw its
 * controls through addGUIRect_, then applies them. The input boxes follow one pattern: a value the
 * user enters is written to the selected objects, and otherwise the box is refreshed from the
 * selection when exactly one object is selected. The boxes are fields, so they keep their state
 * across frames. Start must run before calcWindow because it allocates the wind slots.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using MelbeFen;
using MelbeFen.ToolBase;
using MelbeFen.Map;

namespace MelbeFen.Map.Tool
{
	/// <summary>
	/// ツール：マップエディタ
	/// </summary>
	public class InformationWindow : ToolWindow
	{
		// Vector2の入力
		private Vector2InputBox mFloorRootPosition = new Vector2InputBox();
		private Vector2InputBox mFloorTipPosition = new Vector2InputBox();
		private Vector2InputBox mPosition = new Vector2InputBox();
		private FloatInputBox mRotate = new FloatInputBox();
		private Vector2InputBox mScale = new Vector2InputBox();
		private IntInputBox mOrder = new IntInputBox();
		private Vector2InputBox mScroll = new Vector2InputBox();
		private Vector2InputBox mCenter = new Vector2InputBox();
		/// <summary>
		/// Groups the ten per-slot wind fields. Each one maps to a tile parameter whose name ends
		/// in the slot number.
		/// </summary>
		private class WindInput	// コードの可読性のため「風」用にまとめちゃう
		{
			public FloatInputBox	OffsetRate = new FloatInputBox();
			public FloatInputBox	OffsetRestore = new FloatInputBox();
			public FloatInputBox	OffsetFriction = new FloatInputBox();
			public FloatInputBox	OffsetRandom = new FloatInputBox();
			public FloatInputBox	OffsetAnimSpeed = new FloatInputBox();
			public FloatInputBox	RotateRate = new FloatInputBox();
			public FloatInputBox	RotateRestore = new FloatInputBox();
			public FloatInputBox	RotateFriction = new FloatInputBox();
			public FloatInputBox	RotateRandom = new FloatInputBox();
			public FloatInputBox	RotateAnimSpeed = new FloatInputBox();
		};
		/// <summary>
		/// Four wind slots, filled in Start. editTile_ lays them out as a 2x2 grid and indexes them
		/// 0 to 3.
		/// </summary>
		private WindInput[] mWind = new WindInput[4];
		
		/// <summary>
		/// ツール名の取得
		/// </summary>
		public override string getName(){ return "詳細情報";}

		/// <summary>
		/// 開始処理
		/// </summary>
		void Start()
		{
			initialize();
			
			mWindowRect.width = 400.0f;
			for( int i=0; i<4; i++)
			{
				// The slots are created here rather than in the field initializer, so editTile_
				// can only use mWind after Start has run.
				mWind[i] = new WindInput();
			}
		}
		
		/// <summary>
		/// 毎フレーム処理
		/// </summary>
		void Update()
		{
		}
		
		/// <summary>
		/// ウィンドウの配置の計算
		/// </summary>
		public override void calcWindow()
		{
			// Every control must register its rectangle with addGUIRect_ between clearGUIRect_ and
			// applyGUIRect_ in this same call.
			clearGUIRect_();

			// Only tile and floor modes draw controls. Any other mode leaves the window empty.
			MapEditor.EditMode mode = MapEditor.instance.CurrentEditMode;
			switch( mode)
			{
			case MapEditor.EditMode.cTile:		editTile_();	break;
			case MapEditor.EditMode.cFloor:		editFloor_();	break;
			}
			
			applyGUIRect_();
			// GUI.DragWindow with no rectangle makes the whole window a drag handle. It comes last
			// so the controls drawn above get mouse input first.
			GUI.DragWindow();
		}

		/// <summary>
		/// 床の編集画面
		/// </summary>
		private void editFloor_()
		{
			List<Floor> floor_list = MapEditor.instance.getSelectedFloorObject();
			
			// Floor controls start at (10, 20). Each row resets pos.x and moves pos.y down by the
			// label height.
			Vector2 edit_pos = new Vector2( 10, 20);
			{
				Vector2 pos = edit_pos;
				
				// 床開始座標
				pos.x = edit_pos.x;
				
				Rect ir = addGUIRect_( pos, new Vector2( 96, 20));
				GUI.Label( ir, "座標（始点）");
				pos.x += ir.width;
				
				// This zero-height, 96-wide area registers the width of the vector box without
				// drawing anything.
				addGUIRect_( pos, new Vector2( 96, 0));
				// update returns true only on a frame where the user entered a value, and that
				// value becomes the root position of every selected floor.
				if( mFloorRootPosition.update( addGUIRect_( pos, new Vector2( 48, 20)), 8))
				{	// 入力された場合
					foreach( Floor floor in floor_list)
					{
						floor.transform.position = mFloorRootPosition.getValue();
					}
				}
				else if( floor_list.Count > 0 && floor_list.Count == 1)
				{	// 入力されていない場合
					if( Device.Mouse.IsDrag( Device.Mouse.Left, 1.0f) == false)	// ドラッグ中は、プロパティから変えない
					{
						Floor floor = floor_list[0];
						mFloorRootPosition.setValue( floor.transform.position);
					}
				}
				else
				{
					// With no floor or several floors selected, the box shows zero and the floors
					// themselves are left untouched.
					mFloorRootPosition.setValue( Vector2.zero);
				}
				
				
				pos.y += ir.height;
				
				// 床終了座標
				pos.x = edit_pos.x;
				
				ir = addGUIRect_( pos, new Vector2( 96, 20));
				GUI.Label( ir, "座標（終点）");
				pos.x += ir.width;
				
				addGUIRect_( pos, new Vector2( 96, 0));
				if( mFloorTipPosition.update( addGUIRect_( pos, new Vector2( 48, 20)), 8))
				{	// 入力された場合
					foreach( Floor floor in floor_list)
					{
						Vector2 pos2 = mFloorTipPosition.getValue();
						// The tip is stored as an offset from the root, so each floor's vector
						// becomes the entered end point minus its own x,y root. For example, root
						// (2,1) with an entered tip of (5,5) gives a vector of (3,4).
						floor.setVector( ( pos2 - new Vector2( floor.getPosition().x, floor.getPosition().y)));
					}
				}
				else if( floor_list.Count > 0 && floor_list.Count == 1)
				{	// 入力されていない場合
					if( Device.Mouse.IsDrag( Device.Mouse.Left, 1.0f) == false)	// ドラッグ中は、プロパティから変えない
					{
						Floor floor = floor_list[0];
						// The tip shown is the root plus the scaled vector, the same sum that
						// mixSelectedFloorPos_ uses.
						mFloorTipPosition.setValue( floor.getPosition() + floor.getScaledVector());
					}
				}
				else
				{
					mFloorTipPosition.setValue( Vector2.zero);
				}
				
				
				pos.y += ir.height + 4;
				
				pos.x = edit_pos.x;
				{
					Rect size = addGUIRect_( pos, new Vector2( 64, 20));
					// The toggle shows ticked only when at least one floor is selected and all of
					// them pass through. A mixed selection shows unticked.
					bool state = floor_list.Count > 0;
					foreach( Floor floor in floor_list) { if( floor.isThrough() == false){ state = false;} }
					bool before_state = state;
					state = GUI.Toggle( size, state, "下抜け床");
					// Floors are written only on the frame the user flips the toggle, so merely
					// displaying a mixed selection never changes it.
					if( before_state != state)
					{
						foreach( Floor floor in floor_list){ floor.setThrough( state);}
					}
					
					pos.x += size.width + 32;
					{
						Rect ir2 = addGUIRect_( pos, new Vector2( 64, 20));
						if( GUI.Button( ir2, "点の結合"))
						{
							mixSelectedFloorPos_();
						}
						pos.y += ir2.height;
					}
				}
			}
		}
		
		/// <summary>
		/// 選択した床に含まれる座標を中央に集合させる
		/// </summary>
		private void mixSelectedFloorPos_()
		{
			// Moves each selected floor end point to the mean of all selected end points, so
			// separate floors meet at one spot.
			Vector3 pos = Vector3.zero;
			int n = 0;

			// A floor selected at both ends appears twice in getSelectedFloor. Such a floor goes
			// into floor_overlap and is left out of both the average and the move.
			List<Floor> floor_overlap = new List<Floor>();
			List<Floor> floor_list = new List<Floor>();
			foreach( MapEditor.FloorInfo info in MapEditor.instance.getSelectedFloor())
			{
				if( floor_list.IndexOf( info.mFloor) >= 0)
				{
					floor_overlap.Add( info.mFloor);
				}
				else
				{
					floor_list.Add( info.mFloor);
				}
			}
			
			foreach( MapEditor.FloorInfo info in MapEditor.instance.getSelectedFloor())
			{
				if( floor_overlap.IndexOf( info.mFloor) < 0)
				{
					switch( info.mPoint)
					{
					case MapEditor.FloorInfo.Point.Root:
						pos += info.mFloor.getPosition();
						n ++;
						break;
					case MapEditor.FloorInfo.Point.Tip:
						pos += info.mFloor.getPosition() + info.mFloor.getScaledVector();
						n ++;
						break;
					}
				}
			}
			
			// For example, a selected root at (0,0) and a selected tip at (4,2) average to (2,1).
			pos /= (float)n;
			
			foreach( MapEditor.FloorInfo info in MapEditor.instance.getSelectedFloor())
			{
				if( floor_overlap.IndexOf( info.mFloor) < 0)
				{
					Vector3 update_value = Vector3.zero;
					switch( info.mPoint)
					{
					case MapEditor.FloorInfo.Point.Root:
						{
							// Moving the root by update_value and taking the same amount off the
							// vector leaves the floor's tip where it was.
							update_value = pos - info.mFloor.getPosition();
							info.mFloor.transform.position += update_value;
							info.mFloor.setVector( info.mFloor.getScaledVector() - update_value);
						}
						break;
					case MapEditor.FloorInfo.Point.Tip:
						{
							// For a tip, only the vector changes and the root stays put.
							update_value = pos - ( info.mFloor.getPosition() + info.mFloor.getScaledVector());
							info.mFloor.setVector( info.mFloor.getScaledVector() + update_value);
							
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// タイルのチェックボックスの処理
		/// </summary>
		private bool tileCheckbox_( Rect rect, string label, string param)
		{
			List<Tile> select_list = MapMgr.instance.Editor.getSelectedTile();
			
			// The checkbox shows ticked only when at least one tile is selected and every selected
			// tile has the boolean parameter set.
			bool state = select_list.Count > 0;
			foreach( Tile tile in select_list){ if( tile.getParam( param).BoolValue == false){ state = false;} }
			bool before_state = state;
			state = GUI.Toggle( rect, state, label);
			if( before_state != state)
			{
				foreach( Tile tile in select_list)
				{
					Tile.ParamObj par = new Tile.ParamObj();
					par.BoolValue = state;
					tile.setParam( param, par);
				}
			}
			
			// Returns the state as displayed. editTile_ uses it to decide whether the wind fields
			// appear.
			return state;
		}
		
		/// <summary>
		/// タイルのVector入力の処理
		/// </summary>
		private void tileInput_( Vector2InputBox input_box, Rect rect, string label, string param)
		{
			// The three tileInput_ overloads differ only in the ParamObj field they read and
			// write. The label fills rect, and a 48-wide input box is placed just to its right.
			List<Tile> select_list = MapMgr.instance.Editor.getSelectedTile();
			Vector2 pos = rect.position;
			
			GUI.Label( rect, label);
			pos.x += rect.width;
			if( input_box.update( addGUIRect_( pos, new Vector2( 48, rect.height)), 8))
			{	// 入力された場合
				foreach( Tile tile in select_list)
				{
					Tile.ParamObj par = new Tile.ParamObj();
					par.Vector2Value = input_box.getValue();
					tile.setParam( param, par);
				}
			}
			else if( select_list.Count > 0)
			{	// 入力されていない場合
				// With several tiles selected, the box keeps whatever it last showed. An entered
				// value is still written to all of them.
				if( select_list.Count == 1)
				{
					Tile tile = select_list[0];
					input_box.setValue( tile.getParam( param).Vector2Value);
				}
			}
			else
			{
				input_box.setValue( Vector2.zero);
			}
		}

		/// <summary>
		/// タイルの実数入力の処理
		/// </summary>
		private void tileInput_( FloatInputBox input_box, Rect rect, string label, string param)
		{
			List<Tile> select_list = MapMgr.instance.Editor.getSelectedTile();
			Vector2 pos = rect.position;
			
			GUI.Label( rect, label);
			pos.x += rect.width;
			if( input_box.update( addGUIRect_( pos, new Vector2( 48, rect.height)), 8))
			{	// 入力された場合
				foreach( Tile tile in select_list)
				{
					Tile.ParamObj par = new Tile.ParamObj();
					par.FloatValue = input_box.getValue();
					tile.setParam( param, par);
				}
			}
			else if( select_list.Count > 0)
			{	// 入力されていない場合
				if( select_list.Count == 1)
				{
					Tile tile = select_list[0];
					input_box.setValue( tile.getParam( param).FloatValue);
				}
			}
			else
			{
				input_box.setValue( 0.0f);
			}
		}

		/// <summary>
		/// タイルの整数入力の処理
		/// </summary>
		private void tileInput_( IntInputBox input_box, Rect rect, string label, string param)
		{
			List<Tile> select_list = MapMgr.instance.Editor.getSelectedTile();
			Vector2 pos = rect.position;
			
			GUI.Label( rect, label);
			pos.x += rect.width;
			if( input_box.update( addGUIRect_( pos, new Vector2( 48, rect.height)), 8))
			{	// 入力された場合
				foreach( Tile tile in select_list)
				{
					Tile.ParamObj par = new Tile.ParamObj();
					par.IntValue = input_box.getValue();
					tile.setParam( param, par);
				}
			}
			else if( select_list.Count > 0)
			{	// 入力されていない場合
				if( select_list.Count == 1)
				{
					Tile tile = select_list[0];
					input_box.setValue( tile.getParam( param).IntValue);
				}
			}
			else
			{
				input_box.setValue( 0);
			}
		}
		
		/// <summary>
		/// タイルの編集画面
		/// </summary>
		private void editTile_()
		{
			// Tile parameter rows form a column starting at x 220, to the right of the preview box
			// at x 10.
			Vector2 edit_pos = new Vector2( 220, 30);
			{
				Vector2 pos = edit_pos;

				// 見出し
				addGUIRect_( pos, new Vector2( 150, 0));
				pos.x = edit_pos.x;
				
				Rect ir = addGUIRect_( pos, new Vector2( 48, 20));
				// Each row binds an input box to a tile parameter name, and the labels don't match
				// the names: rotation edits "DrawAngle" and draw order edits "Layer".
				tileInput_( mPosition, ir, "位置", "Position");
				pos.y += ir.height;
				pos.x = edit_pos.x;

				Rect ir2 = addGUIRect_( pos, new Vector2( 48, 20));
				tileInput_( mRotate, ir2, "回転", "DrawAngle");
				pos.y += ir2.height;
				pos.x = edit_pos.x;
				
				Rect ir3 = addGUIRect_( pos, new Vector2( 48, 20));
				tileInput_( mScale, ir3, "拡大", "DrawScale");
				pos.y += ir3.height;
				pos.x = edit_pos.x;
				
				Rect ir4 = addGUIRect_( pos, new Vector2( 48, 20));
				tileInput_( mOrder, ir4, "描画順", "Layer");
				pos.y += ir4.height;
				pos.x = edit_pos.x;
				
				Rect ir5 = addGUIRect_( pos, new Vector2( 48, 20));
				tileInput_( mScroll, ir5, "スクロール", "ScrollAmount");
				pos.y += ir5.height;
				pos.y += 5;
				
				List<Tile> select_list = MapMgr.instance.Editor.getSelectedTile();

				// 風関連
				Rect ir6;
					
				ir6 = new Rect();
				pos.x = edit_pos.x;
				{
					ir6 = addGUIRect_( pos, new Vector2( 24, 20));
					pos.x += ir6.width;
					GUI.Label( ir6, "風");
					
					bool use_wind_effect = false;
					{
						ir6 = addGUIRect_( pos, new Vector2( 96, 20));
						pos.x += ir6.width;
						// The wind fields appear if either checkbox shows ticked, that is, if
						// every selected tile has that flag set.
						if( tileCheckbox_( ir6, "ローカル風", "IsApplyLocalWind"))
						{
							use_wind_effect = true;
						}
					}
					{
						ir6 = addGUIRect_( pos, new Vector2( 96, 20));
						pos.x += ir6.width;
						if( tileCheckbox_( ir6, "グローバル風", "IsApplyGlobalWind"))
						{
							use_wind_effect = true;
						}
					}
					pos.y += ir6.height;
					
					if( use_wind_effect)
					{
						float row1_y = pos.y;
						float row2_y = pos.y;
						// The slots form a 2x2 grid. Slots 0 and 1 share row1_y, slots 2 and 3 use
						// row2_y, and slots 1 and 3 are shifted right by 180.
						for( int i=0; i<4; i++)
						{
							float pos_x2 = edit_pos.x;
							float pos_y2 = row1_y;
							switch( i)
							{
							case 1:	pos_x2 += 180; break;
							case 2:	pos_y2 = row2_y; break;
							case 3:	pos_y2 = row2_y; pos_x2 += 180; break;
						}
						
						pos.x = pos_x2;
						pos.y = pos_y2;
						ir6 = addGUIRect_( pos, new Vector2( 85, 20));
						pos.x += ir6.width;
						GUI.Label( ir6, "移動");
							
						ir6 = addGUIRect_( pos, new Vector2( 48, 20));
						pos.x += ir6.width;
						pos.y += ir6.height;
						GUI.Label( ir6, "回転");
						
						pos.x = pos_x2;
						ir6 = addGUIRect_( pos, new Vector2( 32, 20));
						pos.x += ir6.width;
						// Parameter names carry the slot number, so slot 2 edits "OffsetRate_2".
						tileInput_( mWind[i].OffsetRate, ir6, "強さ", "OffsetRate_" + i);
						pos.y += ir6.height;
							
						// The extra fields show only when the strength box holds a value above
						// zero. With one tile selected, that value is the tile's own.
						if( mWind[i].OffsetRate.getValue() > 0.0f)
						{
							float pos_x3 = pos_x2 + 12;
							
							pos.x = pos_x3;
							ir6 = addGUIRect_( pos, new Vector2( 32, 20));
							pos.x += ir6.width;
							tileInput_( mWind[i].OffsetFriction, ir6, "減衰", "OffsetFriction_" + i);
							pos.y += ir6.height;
								
							pos.x = pos_x3;
							ir6 = addGUIRect_( pos, new Vector2( 32, 20));
							pos.x += ir6.width;
							tileInput_( mWind[i].OffsetRestore, ir6, "復元", "OffsetRestore_" + i);
							pos.y += ir6.height;
								
							pos.x = pos_x3;
							ir6 = addGUIRect_( pos, new Vector2( 32, 20));
							pos.x += ir6.width;
							tileInput_( mWind[i].OffsetRandom, ir6, "散乱", "OffsetRandom_" + i);
							pos.y += ir6.height;
								
							pos.x = pos_x3;
							ir6 = addGUIRect_( pos, new Vector2( 32, 20));
							pos.x += ir6.width;
							tileInput_( mWind[i].OffsetAnimSpeed, ir6, "速度", "OffsetAnimSpeed_" + i);
							pos.y += ir6.height;
						}
						
						if( i == 0 || i == 1)
						{
							// row2_y tracks the lowest row reached by slots 0 and 1, so slots 2
							// and 3 start below the taller of the two. The header and strength
							// rows take 40, and an expanded column adds 80, so row 2 starts either
							// 40 or 120 below row 1.
							row2_y = Mathf.Max( row2_y, pos.y);
						}
						
						// The rotation column sits 85 to the right of the movement column, with
						// its strength box on the same row as the movement strength.
						pos_x2 += 85;

						pos.x = pos_x2;
						pos.y = pos_y2 + 20;
						ir6 = addGUIRect_( pos, new Vector2( 32, 20));
						pos.x += ir6.width;
						tileInput_( mWind[i].RotateRate, ir6, "強さ", "RotateRate_" + i);
						pos.y += ir6.height;
							
						if( mWind[i].RotateRate.getValue() > 0.0f)
						{
							float pos_x3 = pos_x2 + 12;
							
							pos.x = pos_x3;
							ir6 = addGUIRect_( pos, new Vector2( 32, 20));
							pos.x += ir6.width;
							tileInput_( mWind[i].RotateFriction, ir6, "減衰", "RotateFriction_" + i);
							pos.y += ir6.height;
								
							pos.x = pos_x3;
							ir6 = addGUIRect_( pos, new Vector2( 32, 20));
							pos.x += ir6.width;
							tileInput_( mWind[i].RotateRestore, ir6, "復元", "RotateRestore_" + i);
							pos.y += ir6.height;
								
							pos.x = pos_x3;
							ir6 = addGUIRect_( pos, new Vector2( 32, 20));
							pos.x += ir6.width;
							tileInput_( mWind[i].RotateRandom, ir6, "散乱", "RotateRandom_" + i);
							pos.y += ir6.height;
								
							pos.x = pos_x3;
							ir6 = addGUIRect_( pos, new Vector2( 32, 20));
							pos.x += ir6.width;
							tileInput_( mWind[i].RotateAnimSpeed, ir6, "速度", "RotateAnimSpeed_" + i);
							pos.y += ir6.height;
						}
						
						if( i == 0 || i == 1)
						{
							row2_y = Mathf.Max( row2_y, pos.y);
						}
						}
					}
				}
			}
			
			
			// The preview shows frame 0 of the tile's texture only when exactly one tile is
			// selected. Otherwise it shows an empty box.
			Rect ir7 = addGUIRect_( new Vector2( 10, 30), new Vector2( 200, 150));
			if( MapEditor.instance.getSelectedTile().Count > 0 &&
			    MapEditor.instance.getSelectedTile().Count == 1)
			{
				Tile tile = MapEditor.instance.getSelectedTile()[0];
				GUI.Box( ir7, tile.getTexture().getImage( 0.0f));
			}
			else
			{
				GUI.Box( ir7, "");
			}

			Vector2 ep2 = new Vector2( 10, 190);
			{
				Vector2 pos = ep2;

				// 見出し
				addGUIRect_( pos, new Vector2( 150, 0));
				pos.x = ep2.x;
				
				Rect ir = addGUIRect_( pos, new Vector2( 32, 20));
				GUI.Label( ir, "中心");
				pos.x += ir.width;
				if( mCenter.update( addGUIRect_( pos, new Vector2( 48, 20)), 8))
				{	// 入力された場合
					if( MapEditor.instance.getSelectedTile().Count == 1)
					{
						Tile tile = MapEditor.instance.getSelectedTile()[0];
						// The centre belongs to the sprite entry shared by every tile with the
						// same index. So the entry is changed, the editor's current tile is reset
						// from it, and every tile using that sprite gets the new centre. A value
						// entered while several tiles are selected is ignored.
						TileMgr.TileSpriteInfo info = MapMgr.instance.TileMgr.getTileSpriteInfo()[tile.getIndex()];
						info.getTexture().Center = mCenter.getValue();
						MapEditor.instance.setCurrentTile( info.getPath(), info.getNum(), info.getTexture().Center);
						
						foreach( Tile tile2 in MapMgr.instance.TileMgr.getTileList())
						{
							if( tile.getIndex() == tile2.getIndex())
							{
								tile2.setCenter( mCenter.getValue());
							}
						}
					}
				}
				else if( MapEditor.instance.getSelectedTile().Count == 1)
				{	// 入力されていない場合
					Tile tile = MapEditor.instance.getSelectedTile()[0];
					// With exactly one tile selected and nothing entered, the box mirrors that
					// tile's centre. Otherwise it shows zero.
					mCenter.setValue( tile.getCenter());
				}
				else
				{
					mCenter.setValue( Vector2.zero);
				}
				
				pos.y += ir.height;
			}
		}
	};
}
