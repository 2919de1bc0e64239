/*
 * Per-part keyframe values: angle, draw order, offset, texture index, ragdoll switch, four corner
 * scales and template applicability.
 */
using UnityEngine;

namespace MelbeFen.Doll.Motion
{
	//! モーションの部位ごと
	class PartData{
		public float Angle = 0.0f;			//!< 角度
		public int Order = 0;				//!< オーダー
		public Vector2 Offset;				//!< オフセット座標
		public int Index = 0;				//!< テクスチャインデックス

		public bool IsRagDoll = false;		//!< 物理演算の有効化設定
		public Vector2 ScaleLT;				//!< スケール
		public Vector2 ScaleRT;
		public Vector2 ScaleLB;
		public Vector2 ScaleRB;

		public bool IsApplyTemplate = true;	//!< テンプレートの適応
	}
}
