using UnityEngine;

/// <summary>
/// 拘束 (EnemyBase.startBind_) の設定.
/// </summary>
public class BindArgs {
	/// <summary>
	/// 敵のモーション名. プレイヤーは 敵の DollName + この名前 のモーションになる.
	/// </summary>
	public string BindMotion;
	/// <summary>
	/// 抜け出すのに要る攻撃ボタンの回数.
	/// </summary>
	public int BindCount;
	/// <summary>
	/// プレイヤーの向き = 敵の Frip * BindedFrip.
	/// </summary>
	public int BindedFrip;
	/// <summary>
	/// 敵の位置からのプレイヤーの位置. x は敵の Frip で反転する.
	/// </summary>
	public Vector2 BindOffset;
}
