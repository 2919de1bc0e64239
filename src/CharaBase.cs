using MelbeFen.Collision;
using MelbeFen.Doll;
using MelbeFen.Graphic;
using MelbeFen.Particle;
using UnityEngine;
using static MelbeFen.Math;

/// <summary>
/// プレイヤーと敵の共通基底.
/// 体力と自身のコリジョンを持ち、攻撃を受ける.
/// </summary>
public class CharaBase : DollObject {
	/// <summary>
	/// 体力. 0 以下で死亡.
	/// </summary>
	public float HP = 100f;
	public bool IsDead { get { return HP <= 0f; } }
	/// <summary>
	/// true の間は攻撃が当たらない.
	/// </summary>
	public bool Invincible = false;

	/// <summary>
	/// 自身のコリジョン. 派生クラスの Start で作る (それまでは null).
	/// </summary>
	protected CollisionBase mCollision = null;
	public CollisionBase Collision { get { return mCollision; } }

	/// <summary>
	/// 更新関数
	/// </summary>
	public override void Update() {
		base.Update();
		// The collision follows the transform that DollObject.Update has just placed.
		if (mCollision != null) { mCollision.update(); }
	}

	/// <summary>
	/// 攻撃判定. 当たったらダメージを受けて true.
	/// 無敵中と死亡後は当たらない.
	/// </summary>
	public bool isHit(AttackCollision atk) {
		if (Invincible || IsDead || mCollision == null) { return false; }
		if (!CollisionBase.checkCollision(atk, mCollision)) { return false; }
		HP -= atk.Damage;
		return true;
	}

	/// <summary>
	/// ヒットエフェクト
	/// </summary>
	public static void EmitHitEffect(Vector3 pos) {
		//閃光
		var lArgs = new CreateArgs();
		lArgs.ImageIndex = ParticleSystem.Type_Light;
		lArgs.Position = new MinMaxVector3(pos);
		lArgs.Life = new MinMaxFloat(5f, 10f);
		lArgs.Scale = new MinMaxVector3(Vector2.one, Vector2.one * 2f);
		lArgs.ScaleFromTo = new MinMaxFloat(0.5f, 1.5f);
		lArgs.Gravity = new MinMaxFloat(0f);
		lArgs.Order = new MinMaxFloat(10000f);
		lArgs.ColorFromTo = new MinMaxColor(Color.white, new Color(1f, 0.9f, 0.5f, 0f));
		lArgs.ShaderType = ShaderMgr.ShaderTypeId.Add;
		ParticleMgr.Emit(lArgs, 1);

		//リング
		lArgs.ImageIndex = ParticleSystem.Type_Ring;
		lArgs.Scale = new MinMaxVector3(Vector2.one);
		lArgs.ScaleFromTo = new MinMaxFloat(0.2f, 1f);
		ParticleMgr.Emit(lArgs, 1);

		//火花
		lArgs.ImageIndex = ParticleSystem.Type_Circle;
		lArgs.Position = new MinMaxVector3(pos - new Vector3(8f, 8f), pos + new Vector3(8f, 8f));
		lArgs.Speed = new MinMaxVector3(new Vector3(-8f, -4f), new Vector3(8f, 12f));
		lArgs.Life = new MinMaxFloat(5f, 20f);
		lArgs.Scale = new MinMaxVector3(new Vector2(0.5f, 0.5f), new Vector2(1f, 1f));
		lArgs.ScaleFromTo = new MinMaxFloat(1f, 0f);
		lArgs.Gravity = new MinMaxFloat(-0.5f);
		ParticleMgr.Emit(lArgs, 10);
	}
}
