/*
 * Holds the shared enemy list that EnemyBase joins in Start and leaves on destroy; finds the
 * living enemy nearest a point, or destroys all listed enemies.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 敵の一覧. EnemyBase が Start で加わり、破棄で抜ける.
/// </summary>
public static class EnemyMgr {
	public static List<EnemyBase> EnemyDollList = new List<EnemyBase>();

	/// <summary>
	/// 生きている敵のうち pos に一番近いもの. いなければ null.
	/// </summary>
	public static EnemyBase GetNearestEnemy(Vector3 pos) {
		EnemyBase lNearest = null;
		float lMin = float.MaxValue;
		foreach (var lEnemy in EnemyDollList) {
			if (lEnemy == null || lEnemy.IsDead) { continue; }
			// An enemy whose collision isn't made yet is measured from its transform.
			Vector3 lPos = (lEnemy.Collision != null) ? lEnemy.Collision.Position : lEnemy.transform.position;
			float lDistance = (lPos - pos).sqrMagnitude;
			// Squared distances keep the same order; on a tie the earlier listed enemy wins.
			if (lDistance < lMin) {
				lMin = lDistance;
				lNearest = lEnemy;
			}
		}
		return lNearest;
	}

	/// <summary>
	/// 全ての敵を破棄する.
	/// </summary>
	public static void DeleteAllEnemy() {
		foreach (var lEnemy in EnemyDollList) {
			if (lEnemy != null) { UnityEngine.Object.Destroy(lEnemy.gameObject); }
		}
		// Destroy runs at frame end, so each OnDestroy later removes from an already empty list.
		EnemyDollList.Clear();
	}
}
