/*
 * Per-keyframe step position and frame-skip interval of a motion.
 */
using UnityEngine;

namespace MelbeFen.Doll.Motion
{
	//! モーションの基本情報
	class BaseData{
		public int Step = 0;	        // ステップ
		public int Skip = 1;	        // コマ飛ばしアニメーションするかどうか
	}
}
