/*
 * Represents one doll part as a mesh object, holding animated status values and a small spring
 * simulation with gravity for ragdoll parts. Each frame the owning doll calls updateStatus, which
 * steps the inner values by their diffs and runs the physics, then updatePosition, which places
 * the part from its parent's position and angle. The part's own LateUpdate copies inner values to
 * the displayed ones and sets draw order and corner offsets, but only on frames where a view
 * update was reserved, so frame-skipped frames keep the previous look.
 */
using UnityEngine;
using MelbeFen.Object;

namespace MelbeFen.Doll
{
	public class Parts : MeshObject
	{
		// ステータス
		public struct StatusValue<T>{
			/// <summary>
			/// ValueInner advances by ValueDiff on every updateStatus, and Value is copied from it
			/// only on reserved view updates. ValueOffset is added only when the position and angle
			/// are computed.
			/// </summary>
			public T Value;       // 最終出力値 (このパーツの値と親の値を合算した値)
			public T ValueInner;  // 内部値
			public T ValueDiff;   // 内差分     (現在値から目標値へ達する割合)
			public T ValueOffset; // 追加値     (キー単体の値以外で加算される値)
		}
		
		public StatusValue<Vector2> Offset;
		public StatusValue<float>   Angle;
		public StatusValue<int>     Order;
		public StatusValue<int>     Index;
		
		public StatusValue<Vector2> ScaleLT;
		public StatusValue<Vector2> ScaleRT;
		public StatusValue<Vector2> ScaleLB;
		public StatusValue<Vector2> ScaleRB;
		
		public bool     IsRagDoll;  // 物理演算適応スイッチ
		
		// リンク
		public DollObject Root;     // 人形情報へのリンク
		public Parts Parent;        // 親へのリンク
		public Parts TemplateRoot;  // テンプレートの元へのリンク
		
		public bool     IsBaseDoll;             // 人形の基準部分か
		public bool     IsApplyParentScale;     // 親のスケール情報を反映するか

		private bool    mIsReserveUpdate;       // 見た目上の更新の予約

		//! 物理演算用情報クラス
		public class PhysInfo{
			public class PhysPoint{
				public Vector2 Position;
				/// <summary>
				/// Points start with an upward speed of 100; gravity then takes 2 per update.
				/// </summary>
				public Vector2 Speed = new Vector2( 0.0f, 100.0f );
				public void update() {
					Speed.y -= 2.0f;
					Position += Speed;
				}
			};
			public PhysPoint Root = new PhysPoint();    // 根本端
			public PhysPoint Tip = new PhysPoint();     // 先端
			public Parts Owner;     // 所属先へのリンク
			public Parts Parent;    // 親へのリンク
			public float SpringRate = 0.1f;     // ばね定数
			public float DumperRate = 0.02f;    // 減衰値
			public float Length = 8.0f;         // 自然長
			public bool IsSleep = true;         // 無効状態

			public Vector2 getConnectPosition(){
				// A ragdoll parent's tip is the attachment point; otherwise the parent's position
				// is used, or the part's own position when it has no parent.
				if( Parent )	return Parent.IsRagDoll ? ( Parent.getPhysInfo().Tip.Position ) : ( Parent.Position );
				else			return (Owner.Position);
			}
			//! 絶対角度取得
			public float getAbsAngle() {
				Vector2 v = Tip.Position - Root.Position;
				// Coincident points give 0 instead of an undefined angle. Otherwise the angle is
				// offset by 90 degrees, so a tip straight below the root, v = (0,-1), reads -90 +
				// 90 = 0.
				if ( Tip.Position == Root.Position )	return 0.0f;
				return ( Mathf.Atan2( v.y, v.x ) * Mathf.Rad2Deg + 90.0f );
			} 
			//! 相対角度取得
			public float getAngle() {
				float angle = getAbsAngle();
				if( Parent )	angle = angle - Parent.getPhysInfo().getAbsAngle();
				return angle;
			}

			public void update() {
				if(IsSleep == true)	return;

				Root.update();
				Tip.update();

				// The root point is pinned to the attachment point after integration, so only the
				// tip swings freely.
				Root.Position = getConnectPosition();
				// 根本追従
				Vector2 s = getConnectPosition() - Root.Position;
				Root.Position += s * 0.5f;
				Root.Speed += s * SpringRate;
				// 剛体情報更新
				Vector2 diff = Root.Position - Tip.Position;
				float mag = diff.magnitude;
				if( mag > 0.0f ) {
					// Moves the tip toward its natural length along the root direction. Example:
					// Length 8, distance 18 and rate 0.1 move the tip 1 unit toward the root and
					// add the same amount to its speed.
					Vector2 vec = SpringRate * ( mag - Length ) * ( diff / mag );
					Tip.Position += vec;
					Tip.Speed += vec;
				}
				// 減衰の適用
				Tip.Speed *= 0.8f;
			}
		};
		private PhysInfo mPhysInfo = new PhysInfo();
		public PhysInfo getPhysInfo() { return mPhysInfo; }
		
		//! ステータスの更新関数
		public void updateStatus( bool is_update ){
			// 目標値に到達させる
			Angle.ValueInner += Angle.ValueDiff;
			Offset.ValueInner += Offset.ValueDiff;
			
			ScaleLT.ValueInner += ScaleLT.ValueDiff;
			ScaleRT.ValueInner += ScaleRT.ValueDiff;
			ScaleLB.ValueInner += ScaleLB.ValueDiff;
			ScaleRB.ValueInner += ScaleRB.ValueDiff;
			
			// Physics runs only while the motion flags the part as ragdoll, and the owner and
			// parent links are refreshed every call.
			mPhysInfo.IsSleep = !IsRagDoll;
			mPhysInfo.Owner = this;
			mPhysInfo.Parent = Parent;
			mPhysInfo.update();

			// 見た目上の更新をするかどうかと、更新処理の予約
			if( is_update )	mIsReserveUpdate = true;
		}
		
		//! 見た目上のステータス更新関数
		private void updateViewStatus_(){
			// 表示値に代入
			if( IsRagDoll ) {
				// 更新前に処理を行っているため、1f 前の計算結果を反映
				Angle.Value = mPhysInfo.getAngle() * Root.Frip;
			} else {
				// The ragdoll angle comes from the previous update's simulation, scaled by Frip so
				// it mirrors with the doll.
				Angle.Value = Angle.ValueInner;
			}
			Offset.Value = Offset.ValueInner;
			
			// 親のあるパーツはスケールを掛け算
			if( Parent && IsApplyParentScale ) {
				// Uses the parent's inner scale rather than its displayed scale, so the result
				// does not depend on which part refreshed first.
				ScaleLT.Value = Math.mul( ScaleLT.ValueInner, Parent.ScaleLT.ValueInner );
				ScaleRT.Value = Math.mul( ScaleRT.ValueInner, Parent.ScaleRT.ValueInner );
				ScaleLB.Value = Math.mul( ScaleLB.ValueInner, Parent.ScaleLB.ValueInner );
				ScaleRB.Value = Math.mul( ScaleRB.ValueInner, Parent.ScaleRB.ValueInner );
			}else{
				ScaleLT.Value = ScaleLT.ValueInner;
				ScaleRT.Value = ScaleRT.ValueInner;
				ScaleLB.Value = ScaleLB.ValueInner;
				ScaleRB.Value = ScaleRB.ValueInner;
			}
		}
		
		//! オーダーとインデックス
		private void applyOrder_(){
			// Order is relative: a child adds its Order to its parent's DrawOrder, and a root part
			// adds it to the doll's band.
			int order = Parent ? Parent.DrawOrder : Root.DollOrder;
			DrawOrder = order + Order.ValueInner;
			DrawIndex = Index.ValueInner;
		}
		//! スケール
		private void applyScale_(){
			if( mTexture  != null ) {
				Vector2 pivot = mTexture.getPivot();
				// Moves each corner away from the texture pivot by the scale beyond 1. With pivot
				// (0.5, 0.5) and ScaleLT.x of 2, VtxOffsetLT.x is -0.5.
				VtxOffsetLT.x = -( ScaleLT.Value.x - 1.0f ) * pivot.x;
				VtxOffsetLT.y =  ( ScaleLT.Value.y - 1.0f ) * pivot.y;
				VtxOffsetRT.x =  ( ScaleRT.Value.x - 1.0f ) * ( 1.0f - pivot.x );
				VtxOffsetRT.y =  ( ScaleRT.Value.y - 1.0f ) * pivot.y;

				VtxOffsetLB.x = -( ScaleLB.Value.x - 1.0f ) * pivot.x;
				VtxOffsetLB.y = -( ScaleLB.Value.y - 1.0f ) * ( 1.0f - pivot.y );
				VtxOffsetRB.x =  ( ScaleRB.Value.x - 1.0f ) * ( 1.0f - pivot.x );
				VtxOffsetRB.y = -( ScaleRB.Value.y - 1.0f ) * ( 1.0f - pivot.y );
			}
		}
		
		public delegate void UpdateCallBackDelegate();	//!< 更新時に呼ばれるコールバック
		/// <summary>
		/// Defaults to an empty delegate, so LateUpdate can call it without a null check.
		/// </summary>
		public UpdateCallBackDelegate UpdateCallBack { get; set; } = delegate(){};
		
		//人形の位置を決める関数
		public void updatePosition(){
			Vector2 pos = Position;
			float angle = 0.0f;
			if( Parent ) {
				pos = Parent.Position;
				angle = Parent.DrawAngle;
			} else {
				pos = Root.transform.position;
			}

			// The parent must already be placed this frame, which the doll's process list order
			// ensures. Example: a parent angle of 90 with offset (10, 0) gives a cosine term of 0
			// and a sine term of 10, so the offset points along the parent's rotated axis.
			DrawAngle = angle + (Angle.Value + Angle.ValueOffset);
			float rad = Mathf.Deg2Rad * angle;
			Position.x = pos.x + ( ( Offset.Value.x + Offset.ValueOffset.x ) * Mathf.Cos(rad) +
				( Offset.Value.y + Offset.ValueOffset.y ) * Mathf.Cos( rad - Mathf.PI/2
			) ) * Root.Frip;

			Position.y = pos.y + ( ( Offset.Value.x + Offset.ValueOffset.x ) * Mathf.Sin(rad) +
				( Offset.Value.y + Offset.ValueOffset.y ) * Mathf.Sin( rad - Mathf.PI/2
			) );

			// Mirrors the sprite together with the x positions above.
			DrawScale.x = Root.Frip;
		}

		//! 描画更新時の呼び出し関数
		override public void LateUpdate(){
			// View values are refreshed before the callback, so the callback sees this frame's
			// values. The reservation is cleared after use.
			if( mIsReserveUpdate )	updateViewStatus_();
			UpdateCallBack();
			base.LateUpdate();
			if( mIsReserveUpdate ) {
				applyOrder_();
				applyScale_();
				mIsReserveUpdate = false;
			}
		}
	}
}
