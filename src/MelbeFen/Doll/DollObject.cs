/*
 * Loads a layered 2D doll from files under data/Doll/<name>, builds its child parts, and plays
 * keyframed motions on them every frame. loadDoll reads image, base, part, motion and template
 * data in that order, because later steps index lists filled by earlier ones, then builds a
 * process list in which each parent precedes its children. changeMotion only reserves a motion
 * change; the top of LateUpdate applies it, then LateUpdate advances the step counter, sets
 * per-frame diffs at each keyframe and has every part update its status and position. Update moves
 * the doll itself, either following a collision point or driving it from a base part's keyframe
 * offsets.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using MelbeFen.Basis;
using MelbeFen.Object;
using MelbeFen.Graphic;
using MelbeFen.Doll.Motion;
using MelbeFen.Collision;

namespace MelbeFen.Doll
{
	public class DollObject : PlayObject
	{
		public string DollName = "NoName";
		/// <summary>
		/// Multiplies the driven horizontal speed, each part's horizontal offset and its
		/// DrawScale.x, so a value of -1 mirrors the doll.
		/// </summary>
		public int Frip = 1;		//!< 向きフラグ
		/// <summary>
		/// Draw order base for this doll's root parts; Start sets it to this doll's DollIndex slot
		/// times 1000.
		/// </summary>
		public int DollOrder;

		/// <summary>
		/// Length of the frame-skip cycle: in each cycle one frame is drawn and the rest are
		/// flagged as skipped. It is reloaded from the motion's skip value at every keyframe.
		/// </summary>
		private int mSkipInterval = 1;
		private int mMotIdx;	// モーションのインデックスNo
		private int mKeyIdx = 0;	// キーフレームのインデックスNo
		/// <summary>
		/// Compared each frame with the motion's step value at mKeyIdx, and grows by
		/// mMotionPlaySpeed per LateUpdate.
		/// </summary>
		private float mStep=0.0f;		// 現在の実数ステップ

		private int mChangeMotIdx = -1;     //!< 変更先のモーションNo
		private int mChangeKeyIdx = -1;     //!< 変更先のキーフレームNo
		private int mSkipCounter = 0;		//!< コマ飛ばし描画時に使用するカウンター
		/// <summary>
		/// Frames left in a blend toward a new motion; while it is positive, LateUpdate does not
		/// advance keyframes.
		/// </summary>
		private int mChangeMotionCounter = 0;   //!< モーション変更時に使用するカウンター
		private bool mIsFrameSkip = false;      //!< コマ飛ばスイッチ
		private bool mIsKeyFrame = false;       //!< キーフレーム有効
		private bool mIsEndMotion = false;      //!< モーション終了フラグ
		private float mMotionPlaySpeed = 1.0f;                              //!< モーション再生速度

		//! 物体
		protected CharaPoint mCollisionPoint;                            //!< 衝突制御用ポイント
		protected Vector3 mCollisionPointOffset = Vector3.zero;             //! 衝突制御用ポイントとのオフセット

		public bool IsFollowPhysPoint = true;                                   //!< 物理演算追従スイッチ
		/// <summary>
		/// Per-frame horizontal movement in anim-driven mode. It is derived from the base part's x
		/// offset change between the previous and current keyframe, and is kept unchanged while the
		/// key index is 0.
		/// </summary>
		private float mMoveReferenceValue;

		// アニメーション
		private bool mIsReserveChangeMotion=false;
		/// <summary>
		/// A pending motion change, written by changeMotion and consumed at the start of the next
		/// LateUpdate.
		/// </summary>
		private int mReserveMotionIdx=-1, mReserveKeyfrmIdx=-1;
		private float mReserveStep;

		//! アニメーション駆動
		private int mAnimDrivenBaseIdx = -1;
		public bool IsAnimDriven { get; private set; }
		/// <summary>
		/// base_idx indexes mPartsList and must be valid while driven, because Update reads that
		/// part's offsets every frame.
		/// </summary>
		public void setAnimDriven( int base_idx ) { IsAnimDriven = true; mAnimDrivenBaseIdx = base_idx; }
		public void resetAnimDriven(){ IsAnimDriven = false; mAnimDrivenBaseIdx = -1; }

		// getter/setter
		public bool isExistMotion( string key )			{ return mMotionDictionary.ContainsKey( key ); }
		public int getMotion()							{ return mMotIdx;							}
		/// <summary>
		/// Returns -1 for an unknown name instead of throwing.
		/// </summary>
		public int getMotion( string mot_name )			{ int mot; return mMotionDictionary.TryGetValue( mot_name, out mot ) ? mot : -1; }
		public string getMotionName()					{ return mMotionList[ mMotIdx ].getName();	}
		public int getKeyframe()						{ return mKeyIdx;							}
		public int getKeyLength()						{ return mMotionList[ mMotIdx ].getKeyLength();	}
		public int getMotionNum()						{ return mMotionList.Count;					}

		public bool isChangingMotion()					{ return mChangeMotionCounter > 0;		}
		public bool isFrameSkip()						{ return mIsFrameSkip;						}
		public bool isKeyFrame()						{ return mIsKeyFrame;						}
		public bool isEndMotion()						{ return mIsEndMotion;						}
		/// <summary>
		/// Requires Start to have run first, since that is where the collision point is created.
		/// </summary>
		public bool isAir()								{ return mCollisionPoint.isAir();			}   // 空中

		public Parts getPart( int idx )					{ return mPartsList[ idx ];					}
		public int getPartsNum()						{ return mPartsList.Count;					}

		/// <summary>
		/// Both setters replace ValueOffset rather than accumulate; updatePosition adds it on top
		/// of the motion's offset or angle.
		/// </summary>
		public void addOffsetPart( int idx, Vector2 offset ) { mPartsList[ idx ].Offset.ValueOffset = offset; }
		public void addAnglePart( int idx, float angle )	{ mPartsList[ idx ].Angle.ValueOffset = angle; }

		public Vector2 getPartPos( int idx )			{ return mPartsList[idx].Position;			}
		public float getPartAngle( int idx )			{ return mPartsList[idx].DrawAngle;			}
		public int getPartIndex( int idx )				{ return mPartsList[idx].Index.Value;		}

		public CharaPoint getCharaPoint()               { return mCollisionPoint;                   }   // 衝突ポイントを返す


		//! パーツの追加
		public Parts addParts() {
			// A part's position in mPartsList is its index in the part file and in the motion
			// data, so parts must be created in file order.
			GameObject p = Instantiate( PrefabCache.load("MelbeFen/Prefabs/Parts") ) as GameObject;
			Parts parts = p.AddComponent<Parts>();
			parts.Root = gameObject.GetComponent<DollObject>();
			mPartsList.Add(parts);
			return parts;
		}


		//! [private] 画像データの読み込み
		private void loadImages_( string path ) {
			FileInfo fi = new FileInfo(path);
			try{
				using(StreamReader sr=new StreamReader(fi.OpenRead(), Encoding.UTF8)){
					while(sr.EndOfStream==false){
						// Each line is total,div_x,div_y,file; the texture's position in
						// mTextureList is the index the part data refers to. A parse error is
						// logged and stops reading, but textures already added are kept.
						string[] str = sr.ReadLine().Split(new char[]{','});
						int t = int.Parse(str[0]);                   //! total
						Vector2 div = new Vector2( float.Parse(str[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(str[2], System.Globalization.CultureInfo.InvariantCulture) );    //! div_x div_y
						string file_path = "data/Doll/"+DollName+"/"+str[3];
						AnimTexture texture = new AnimTexture( file_path, t, div );
						mTextureList.Add(texture);
					}
				}
			}catch(System.Exception e){
				Debug.Log(e);
			}
		}


		//! [private] 基本情報の読み込み
		private void loadBaseData_( string path ) {
			BinaryData binary = new BinaryData(path);
			binary.readUnSigned2byte();	// 全体データのバイト数。必要ない
			// Each pass reads one record; the loop is bounded by the data size and ends early at
			// the cEnd marker.
			for(int i=0,size=binary.getSize();i<size;i++){
				var kind = (BaseKind)binary.readUnSigned1byte();
				if( kind == BaseKind.cEnd )		break;
				switch( kind ){
				// Only the part count is used; the other kinds are read purely to consume their
				// bytes, so the next kind byte lines up. A kind with no case consumes no payload.
				case BaseKind.cPartsNum:    for( int j=0,n=binary.readUnSigned1byte();j<n;j++ ) addParts(); break;        //! パーツ数
				case BaseKind.cHPMax:       binary.readUnSigned2byte();                         break;			//! 体力最大値
				case BaseKind.cMaskSprite:  binary.readUnSigned1byte();                         break;			//! マスクスプライト
				case BaseKind.cDrawInterplation:binary.readUnSigned1byte();                     break;			//! 描画補間
				case BaseKind.cDollScale:   binary.readUnSigned2byte();                         break;			//! 人形全体のスケール
				}
			}
		}
		//! [private] パーツ情報の読み込み
		private void loadPartData_( string path ) {
			BinaryData binary = new BinaryData(path);
			binary.readUnSigned2byte();	// 全体データのバイト数。必要ない
			for(int i=0,size=binary.getSize();i<size;i++){
				PartKind kind = (PartKind)binary.readUnSigned1byte();
				if( kind == PartKind.cEnd )		break;
				// Every record is a kind byte, a part index byte, then a payload, so parts from
				// loadBaseData_ and textures from loadImages_ must already exist.
				int idx = binary.readUnSigned1byte();
				Parts parts = mPartsList[idx];
				switch( kind ){
				case PartKind.cParent:	    { int parent_idx = binary.readUnSigned1byte();		parts.Parent = mPartsList[parent_idx];	break; }	//! 親パーツ
				case PartKind.cSprite:	    { int tex_idx    = binary.readUnSigned1byte();			parts.setTexture( mTextureList[tex_idx] ); parts.name = mTextureList[tex_idx].getPath(); break; }	//! テクスチャ
				case PartKind.cIsBaseDoll:	    parts.IsBaseDoll = (binary.readUnSigned1byte() != 0);                  break;   // 人形の基準部分か
				// The 4-byte value is discarded only to keep the stream aligned.
				case PartKind.cParentOffsetRate:binary.readUnSigned4byte();                        break;   // 親Offset基準率
				case PartKind.cIsApplyParentScale: parts.IsApplyParentScale = (binary.readUnSigned1byte() != 0);       break;   // 親のスケールを適用
				}
			}
		}


		//! [private] 処理リストの再構築
		private void setupProcessList_() {
			mProcessList.Clear();
			foreach( Parts parts in mPartsList )	setupProcessListImpl_( parts );
		}
		//! [private] 処理リストの再構築
		private void setupProcessListImpl_( Parts parts ) {
			// Recursing on the parent first guarantees it is listed, and the child is inserted
			// directly after it. Example: with C under B under A, processing C first yields A, B,
			// C. Later inserts shift existing children right, so they still follow their parents.
			if( parts.Parent != null ) {
				Parts parent_parts = parts.Parent;
				setupProcessListImpl_( parent_parts );
				int parent_idx = mProcessList.IndexOf( parent_parts );
				if( mProcessList.IndexOf( parts ) < 0 && 0 <= parent_idx ) mProcessList.Insert( parent_idx + 1, parts );
			} else if( mProcessList.IndexOf( parts ) < 0 ) {
				mProcessList.Add( parts );
			}
		}

		//! [private] モーションデータの読み込み
		private void loadMotionData_( string path ) {
			FileInfo fi = new FileInfo(path);
			try{
				using(StreamReader sr=new StreamReader(fi.OpenRead(), Encoding.UTF8)){
					int total = 0;
					while(sr.EndOfStream==false){
						string path2 = sr.ReadLine();
						MotionData data = new MotionData();

						data.load( "data/Doll/"+DollName+"/"+path2 );
						mMotionList.Add( data );
						// Maps a motion name to its list index. A duplicate name overwrites the
						// entry, leaving the earlier motion reachable only by index.
						mMotionDictionary[data.getName()] = total;
						++total;
					}
				}
			}catch(System.Exception e){
				Debug.Log(e);
			}
		}


		//! [private] テンプレートデータの読み込み
		private void loadTemplateData_( string path ) {
			// When the file is missing, no TemplateRoot is assigned and no template is applied.
			if( File.Exists(path) == false )	return;

			List<MotionData> template_list = new List<MotionData>();
			FileInfo fi = new FileInfo(path);
			try{
				using(StreamReader sr=new StreamReader(fi.OpenRead(), Encoding.UTF8)){
					while(sr.EndOfStream==false){
						string path2 = sr.ReadLine();
						MotionData data = new MotionData();
						data.load( "data/Doll/"+DollName+"/"+path2 );
						template_list.Add( data );
					}
				}
			}catch(System.Exception e){
				Debug.Log(e);
			}
			// パーツのテンプレート適用設定
			foreach( Parts parts in mPartsList ){
				if(parts.IsBaseDoll)	parts.TemplateRoot = null;
				else{
					Parts t = parts;
					do {
						if( t.Parent == null )	break;
						t = t.Parent;
					}while(t.IsBaseDoll == false);
					parts.TemplateRoot = t;
				}
			}
			// テンプレート適用
			if( template_list.Count == 0 )	return;
			// Rewrites every key of every loaded motion for each part that has a TemplateRoot, so
			// this must run after loadMotionData_.
			foreach( MotionData mot in mMotionList ){
				for( int key=0; key<mot.getKeyLength(); ++key ){
					for( int parts_idx=0; parts_idx<mPartsList.Count; ++parts_idx ){
						Parts parts = mPartsList[parts_idx];
						if( parts.TemplateRoot == null )	continue;

						int root_idx = mPartsList.IndexOf(parts.TemplateRoot);
						// テンプレートインデックス
						int temp_idx = mot.getIndex( root_idx, key ) % template_list.Count;
						// The template is picked by the root part's texture index at this key,
						// wrapped by the template count: with 3 templates, an index of 5 picks
						// template 2.
						MotionData temp_mot = template_list[temp_idx];

						// Whether a template applies to a part is read from the template's key 0
						// only.
						if( temp_mot.IsApplyTemplate(parts_idx,0) )	mot.applyTemplate( parts_idx, key, temp_mot );
					}
				}
			}
		}
		
		//! 人形の読み込み
		public void loadDoll( string doll_name ) {
			DollName = doll_name;
			loadImages_( "data/Doll/"+DollName+"/image.dat" );			// 画像情報
			loadBaseData_( "data/Doll/"+DollName+"/chrbase.dat" );		// 基本情報
			loadPartData_( "data/Doll/"+DollName+"/chrpart.dat" );		// パーツ情報
			loadMotionData_( "data/Doll/"+DollName+"/motion.dat" );		// モーション情報
			loadTemplateData_( "data/Doll/"+DollName+"/template.dat" );	// テンプレートデータ
			setupProcessList_();	// 親子関係を逆転しないような処理リストを構築する

			// 処理リスト内の位置情報を更新
			foreach( Parts parts in mProcessList ) parts.updateStatus(true);
			foreach( Parts parts in mProcessList ) parts.updatePosition();
		}


		//! 開始時の処理
		override public void Start(){
			base.Start();

			// 物体の生成
			GameObject go = new GameObject( "CollisionPoint" );
			// The collision point starts where the doll stands; Update then places the doll at the
			// point plus mCollisionPointOffset.
			go.transform.position = this.transform.position;
			mCollisionPoint = go.AddComponent<CharaPoint>();

			DollOrder = -1;
			// Draw order bands come from a static slot list shared by all dolls. The last free
			// slot found is reused; otherwise a slot is appended. Example: with slots [true,
			// false, true], slot 1 is taken and DollOrder becomes 1000.
			int index = 0;
			foreach( bool it in DollIndex ) {
				if( !it )	DollOrder = index * 1000;
				++index;
			}
			if( DollOrder == -1 ) {
				DollOrder = DollIndex.Count * 1000;
				DollIndex.Add(true);
			} else {
				DollIndex[DollOrder / 1000] = true;
			}
		}
		//! 人形削除時の処理
		virtual public void OnDestroy() {
			// Frees this doll's slot for the next doll that starts.
			DollIndex[DollOrder / 1000] = false;
			// パーツの削除
			foreach( Parts parts in mPartsList )	Destroy( parts.gameObject );
			// 物体情報の削除
			Destroy( mCollisionPoint.gameObject );
		}


		//! [override] 人形の更新
		override public void Update(){
			base.Update();	// プレイオブジェクトの更新

			// アニメーション駆動
			if( IsAnimDriven ) {
				// 基準移動値計算
				if( getKeyframe() != 0 ) {
					MotionData mot = mMotionList[mMotIdx];
					// Example: with base x offsets of 0 at the previous key and 20 at the current
					// key, and steps 10 apart, the doll moves 2 units per frame, scaled by Frip.
					float offset = mot.getOffset(mAnimDrivenBaseIdx, getKeyframe()).x - mot.getOffset(mAnimDrivenBaseIdx, getKeyframe()-1).x;
					int step = mot.getStep(getKeyframe()) - mot.getStep(getKeyframe()-1);
					mMoveReferenceValue = offset / (float)step;
				}
				// 移動値計算
				// パーツの座標取得基本はX軸をリセット
				mPartsList[mAnimDrivenBaseIdx].Offset.Value.x = 0.0f;
				// Because the base part's x offset was just zeroed, its keyframe x motion is
				// applied as doll movement, not as the part sliding.
				if( IsFollowPhysPoint ) {
					// 物理演算追従の場合は基点座標を更新
					Speed = Vector3.zero;
					// Speed is cleared and the movement is handed to the collision point, and the
					// doll is then snapped to that point.
					mCollisionPoint.MoveHorizon = Frip * mMoveReferenceValue;
					// 衝突点追従
					transform.position = mCollisionPoint.getPosition() + mCollisionPointOffset;
				} else {
					// 非追従ならば基点座標を自分で更新
					Speed.x = Frip * mMoveReferenceValue;
				}
			} else if( IsFollowPhysPoint ) {
				// 追従ならば更新を打ち止め
				Speed = Vector3.zero;
				// 衝突点追従
				transform.position = mCollisionPoint.getPosition() + mCollisionPointOffset;
			}
		}
		//! 描画の更新前処理
		public void LateUpdate(){
			// Applied before anything else, so a change requested during this frame's Update is
			// blended from this frame on.
			if( mIsReserveChangeMotion ) {
				changeMotionImpl_( mReserveMotionIdx, mReserveKeyfrmIdx, mReserveStep );
				mIsReserveChangeMotion = false;
				mReserveMotionIdx = -1;
				mReserveKeyfrmIdx = -1;
				mReserveStep      = 0;
			}

			// フレームスキップ管理
			mIsFrameSkip = mSkipCounter != 0;
			// The counter cycles from 0 to mSkipInterval-1 and only 0 counts as drawn. With an
			// interval of 3, frames go drawn, skipped, skipped, drawn, while inner values still
			// step every frame.
			if( ++mSkipCounter >= mSkipInterval )	mSkipCounter = 0;

			// 基本情報の更新
			foreach( Parts parts in mProcessList ) parts.updateStatus(!mIsFrameSkip);
			foreach( Parts parts in mProcessList ) parts.updatePosition();

			// Both flags hold only for the frame on which they are set.
			mIsKeyFrame = false;	// デフォルトでキーフレーム無効に
			mIsEndMotion = false;
			// Once a blend counter reaches zero, the target key's values are set exactly and
			// normal playback resumes. With a counter of 5 set this frame, the switch happens on
			// the fifth LateUpdate including this one.
			if( --mChangeMotionCounter <= 0 ) {
				// モーションの変更
				if( mChangeMotIdx != -1 ){
					applyPartsInfo_( mChangeMotIdx, mChangeKeyIdx );
					mMotIdx = mChangeMotIdx;
					mKeyIdx = mChangeKeyIdx;
					// Playback continues from the target key's step, and the skip cycle restarts
					// on a drawn frame.
					mStep = mMotionList[ mMotIdx ].getStep( mKeyIdx );
					mChangeMotIdx = mChangeKeyIdx = -1;
					mSkipCounter = 0;
				}

				mStep += mMotionPlaySpeed;
				MotionData mot = mMotionList[ mMotIdx ];

				// Raised from the frame where mStep is within one speed increment of the last
				// key's step, so callers can react just before the loop wraps.
				if( mStep >= mot.getStep( mKeyIdx ) - mMotionPlaySpeed && mKeyIdx >= mot.getKeyLength()-1 ) mIsEndMotion = true;
				// Example: keys at steps 0, 10, 20 with speed 1 give a keyframe every 10 frames.
				// On each one, the current key's values are set and per-frame diffs toward the
				// next key are computed.
				if( mStep >= mot.getStep( mKeyIdx ) ) {
					mIsKeyFrame = true;	// キーフレーム有効

					int now_key_idx = mKeyIdx;
					int nxt_key_idx = mKeyIdx + 1;
					// After the last key, playback wraps to blend from key 0 to key 1.
					if( nxt_key_idx >= mot.getKeyLength() ){
						mStep = 0.0f;
						now_key_idx = 0;
						nxt_key_idx = 1;
					}
					float step = mot.getStep( nxt_key_idx ) - mot.getStep( now_key_idx );
					// Equal steps would divide by zero, so a one-frame interval is used instead.
					if( step == 0.0f )	step = 1.0f;
					// A speed of 2 over a 10-step interval gives 5, so each diff reaches the next
					// key in 5 frames.
					step /= mMotionPlaySpeed;
					applyPartsInfo_   ( mMotIdx, now_key_idx                          );    // 現在値を適用
					applyPartsInfoDiff_( mMotIdx, now_key_idx, mMotIdx, nxt_key_idx, step );    // 現在値と次の値の差分
					// mStep is set back to the current key's step; the next frame's increment then
					// climbs toward mKeyIdx, which now points at the next key.
					mStep         = mot.getStep( now_key_idx );   // ステータスを更新
					mSkipInterval = mot.getSkip( now_key_idx );   // スキップ値変更
					mKeyIdx       = nxt_key_idx;                  // キーフレームNo更新
				}
			}
		}

		//! モーション切り替えの実処理
		private void changeMotionImpl_( int mot, int key, float step  ) {
			// A zero step means an immediate switch: the counter is 0, so LateUpdate's decrement
			// applies the change on this same frame.
			if( step == 0.0f ) { step = 1.0f; mChangeMotionCounter = 0; }
			MotionData data = mMotionList[mot];
			for( int i=0,total=data.getPartsNum(); i<total; ++i ) {
				Parts parts = mPartsList[i];
				// Diffs start from the displayed Value, not ValueInner, so the blend begins from
				// what is on screen.
				parts.Angle.ValueDiff = ( data.getAngle(i,key) - parts.Angle.Value ) / step;
				parts.Offset.ValueDiff = ( data.getOffset(i,key) - parts.Offset.Value ) / step;
				parts.ScaleLT.ValueDiff = ( data.getScaleLT(i,key) - parts.ScaleLT.Value ) / step;
				parts.ScaleRT.ValueDiff = ( data.getScaleRT(i,key) - parts.ScaleRT.Value ) / step;
				parts.ScaleLB.ValueDiff = ( data.getScaleLB(i,key) - parts.ScaleLB.Value ) / step;
				parts.ScaleRB.ValueDiff = ( data.getScaleRB(i,key) - parts.ScaleRB.Value ) / step;
			}
			mChangeMotIdx = mot;
			mChangeKeyIdx = key;
			// The fractional part of step is dropped: a step of 2.5 blends over 2 frames.
			mChangeMotionCounter = (int)step;
		}

		//! モーション切り替え
		public void changeMotion( string mot_name, int key=0, float step=0, bool is_force=false ) {
			int mot = -1;
			if( mMotionDictionary.TryGetValue( mot_name, out mot ) ) changeMotion( mot, key, step, is_force );
			else Debug.Log( "モーション[" + mot_name + "]が見つかりません" );
		}
		//! モーション切り替え
		public void changeMotion( int mot, int key=0, float step=0, bool is_force=false ) {
			// The first request in a frame wins unless a later one passes is_force.
			if( mIsReserveChangeMotion == false || is_force ) {
				mIsReserveChangeMotion = true;
				mReserveMotionIdx = mot;
				mReserveKeyfrmIdx = key;
				mReserveStep      = step;
			}
		}

		//! 異なる場合のみモーション変更
		public void changeOtherMotion( int mot, int key=0, float step=0, bool is_force=false ) {
			// Only the current motion index is compared, so a reservation still pending in this
			// frame is not considered.
			if( ( getMotion() != mot ) && (isChangingMotion() == false) ) changeMotion( mot, key, step, is_force );
		}
		//! 異なる場合のみモーション変更
		public void changeOtherMotion( string mot_name, int key=0, float step=0, bool is_force=false ) {
			if( ( getMotionName() != mot_name ) && (isChangingMotion() == false) ) changeMotion( mot_name, key, step, is_force );
		}
		

		//! [private] 情報の適用
		private void applyPartsInfo_( int mot, int key ) {
			MotionData data = mMotionList[mot];
			for( int i=0,total=mPartsList.Count; i<total; ++i ) {
				Parts parts = mPartsList[i];
				parts.Angle.ValueInner    = data.getAngle(i,key);
				parts.Offset.ValueInner   = data.getOffset(i,key);
				parts.ScaleLT.ValueInner  = data.getScaleLT(i,key);
				parts.ScaleRT.ValueInner  = data.getScaleRT(i,key);
				parts.ScaleLB.ValueInner  = data.getScaleLB(i,key);
				parts.ScaleRB.ValueInner  = data.getScaleRB(i,key);
				parts.Order.ValueInner    = data.getOrder(i,key);
				parts.Index.ValueInner    = data.getIndex(i,key);
				parts.IsRagDoll           = data.IsRagDoll(i,key);
			}
		}
		//! [private] 情報の適用
		private void applyPartsInfoDiff_( int mot_from, int key_from, int mot_to, int key_to, float step ) {
			// Angles, offsets and scales step through their diffs each frame, while order, texture
			// index and ragdoll state hold the starting key's values until the next keyframe.
			MotionData data_from = mMotionList[mot_from];
			MotionData data_to = mMotionList[mot_to];
			for( int i=0,total=data_to.getPartsNum(); i<total; ++i ) {
				Parts parts = mPartsList[i];
				parts.Angle.ValueDiff    = ( data_to.getAngle(i,key_to) - data_from.getAngle(i,key_from) ) / step;
				parts.Offset.ValueDiff   = ( data_to.getOffset(i,key_to) - data_from.getOffset(i,key_from) ) / step;
				parts.ScaleLT.ValueDiff  = ( data_from.getScaleLT(i,key_to) - data_from.getScaleLT(i,key_from) ) / step;
				parts.ScaleRT.ValueDiff  = ( data_from.getScaleRT(i,key_to) - data_from.getScaleRT(i,key_from) ) / step;
				parts.ScaleLB.ValueDiff  = ( data_from.getScaleLB(i,key_to) - data_from.getScaleLB(i,key_from) ) / step;
				parts.ScaleRB.ValueDiff  = ( data_from.getScaleRB(i,key_to) - data_from.getScaleRB(i,key_from) ) / step;
				parts.Order.ValueInner   = data_from.getOrder(i,key_from);
				parts.Index.ValueInner   = data_from.getIndex(i,key_from);
				parts.IsRagDoll          = data_from.IsRagDoll(i,key_from);
			}
		}


		/// <summary>
		/// List index is the part index used by part data, motion data and templates.
		/// </summary>
		private List<Parts> mPartsList = new List<Parts>();         //!< 全パーツ
		private List<AnimTexture> mTextureList = new List<AnimTexture>();     //!< テクスチャ
		/// <summary>
		/// Same parts as mPartsList, reordered so each parent is updated before its children.
		/// </summary>
		private List<Parts> mProcessList = new List<Parts>();          //!< 処理リスト

		/// <summary>
		/// The numeric values are the kind bytes stored in the binary files, and 255 ends a record
		/// list.
		/// </summary>
		private enum BaseKind {
			cPartsNum,          //!< パーツ数
			cHPMax,             //!< 体力最大値        [省略可]
			cMaskSprite,        //!< マスクスプライト  [省略可]
			cDrawInterplation,  //!< 描画補間          [省略可] 0:無し / 1:有り
			cDollScale,         //!< 人形全体のスケール [省略可]
			cEnd        = 255,
		}
		private enum PartKind {
			cParent,            //! 親パーツ           [省略可]
			cSprite,            //! テクスチャ
			cIsBaseDoll,        //! 人形の基準部分か   [省略可]
			cParentOffsetRate,  //! 親Offset基準率     [省略可]
			cIsApplyParentScale,//! 親のスケールを適用 [省略可] 0:無し / 1:有り
			cEnd        = 255,
		}
		private List<MotionData> mMotionList = new List<MotionData>();
		private Dictionary<string,int> mMotionDictionary = new Dictionary<string, int>();

		/// <summary>
		/// Static, so slots are shared by every doll.
		/// </summary>
		private static List<bool> DollIndex = new List<bool>();
	}
}
