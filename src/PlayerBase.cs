using MelbeFen;
using MelbeFen.Device;
using UnityEngine;

/// <summary>
/// プレイヤーキャラクターの基底.
/// 入力、ジャンプ、攻撃判定、死亡後のシーンリセットを受け持つ.
/// </summary>
public class PlayerBase : CharaBase {
	/// <summary>
	/// 入力. 更新は PlayerBase.Update で 1 フレーム 1 回.
	/// internal so that the binding EnemyBase can count attack presses.
	/// </summary>
	protected internal Keyboard mInput = new Keyboard();
	/// <summary>
	/// 敵に拘束されている (EnemyBase が立てる).
	/// </summary>
	public bool IsBinded = false;
	public bool IsDash { get { return mInput.isOn(Keyboard.Key.Dash); } }

	private bool mIsResetScene = false;

	/// <summary>
	/// 生成時にプレイヤーとして登録.
	/// </summary>
	public override void Awake() {
		base.Awake();
		RootSystem.setPlayerObject(this);
	}

	/// <summary>
	/// 更新関数
	/// </summary>
	public override void Update() {
		mInput.update();
		base.Update();

		// 死んでダウンモーションが終わったらシーンをやり直す (1 回だけ).
		if (IsDead && !mIsResetScene && getMotionName().StartsWith("Down") && isEndMotion()) {
			mIsResetScene = true;
			Root.ResetScene();
		}
	}

	/// <summary>
	/// ジャンプ
	/// </summary>
	protected void doJump(float power) {
		mCollisionPoint.Speed.y = power;
	}

	/// <summary>
	/// やられモーション中か ("Damage*". "Down*" は含まない).
	/// </summary>
	protected bool isDamageMotion_() {
		return getMotionName().StartsWith("Damage");
	}

	/// <summary>
	/// 攻撃判定. 当たった全ての敵にダメージを与え、速度 dir で吹き飛ばす.
	/// </summary>
	protected void damageCollision_(Vector2 pos, float damage, float size, Vector2 dir) {
		var lAtk = new AttackCollision(damage, pos, size);
		DebugDraw.AddSphere(pos, size, new Color(0f, 0f, 1f, 0.1f));

		bool lIsHit = false;
		foreach (var lEnemy in EnemyMgr.EnemyDollList) {
			if (!lEnemy.isHit(lAtk)) { continue; }
			lEnemy.getCharaPoint().Speed.x = dir.x;
			lEnemy.getCharaPoint().Speed.y = dir.y;
			EmitHitEffect(pos);
			// Plays only when some object has loaded the HeavyPunch sounds (TestEnemy does).
			playSound("HeavyPunch" + Random.Range(0, 3).ToString("00"));
			lIsHit = true;
		}
		if (lIsHit) { CameraSetting.setQuake(5f, 0.5f); }
	}
}
