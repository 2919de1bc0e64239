/*
 * Runs a test enemy that loads its doll and sounds on start and then, on each update, moves
 * through a set of motions (Wait, Turn, Walk, Attack, Press, Zutuki) based on its horizontal
 * distance to the player. After the state logic, a second switch sets horizontal movement from the
 * current motion and keyframe. A punch that lands either knocks the player down or damages them,
 * or binds them, which chains Press into repeated Zutuki headbutts until the bind ends. On
 * deletion the enemy shakes the camera, plays a crash sound and sprays fluid particles.
 */
using MelbeFen;
using MelbeFen.Collision;
using MelbeFen.Graphic;
using static MelbeFen.Math;
using MelbeFen.Particle;
using MelbeFen.Util;
using UnityEngine;

/// <summary>
/// テスト用の敵
/// </summary>
public class TestEnemy : EnemyBase {
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TestEnemy() { }

	/// <summary>
	/// 初期化関数
	/// </summary>
	public override void Start() {
		base.Start();
		using (new ScopedStopWatch("TestEnemy")) {
			//ドールロード.
			loadDoll("TestEnemy");
		}
		//基準ポイント.
		mCollisionPointOffset = new Vector3(0f, 16f, 0f);
		//音源ロード
		loadSound("FluidCrash", "Eodem/Sound/Damage/FluidCrash");

		// The keys end in "00" to "02" so that playSound can build one from Random.Range(0, 3),
		// which gives 0, 1 or 2, formatted with "00".
		loadSound("HeavyPunch00", "Eodem/Sound/Damage/HeavyPunch00");
		loadSound("HeavyPunch01", "Eodem/Sound/Damage/HeavyPunch01");
		loadSound("HeavyPunch02", "Eodem/Sound/Damage/HeavyPunch02");

		//自身のコリジョン作成.
		mCollision = new CollisionBase(mCollisionPoint.getPosition(), 64f);
		mCollision.Parent = gameObject;
		mCollision.ParentOffset = new Vector3(0f, 40f, 0f);

	}

	/// <summary>
	/// 更新関数
	/// </summary>
	public override void Update() {
		base.Update();

		//死んでたら行わない
		if (IsDead) { return; }

		//AIとかもろもろ入れる場所.
		var lPlayer = RootSystem.getPlayerObject() as PlayerBase;
		var lVecToPlayer = getVectorToPlayer();
		// Frip is -1 or 1 and Frip 1 faces -x; the enemy needs to turn when it faces away from the
		// player, e.g. player to the right (x > 0) while Frip is 1, facing -x.
		var isTurnToPlayer = (Frip == ((lVecToPlayer.x > 0f) ? 1 : -1));
		// Only horizontal distance counts, so vertical separation never affects any range check.
		var lDistance = Mathf.Abs(lVecToPlayer.x);
		//今のモーションごとの処理.
		if (!isChangingMotion()) {
			switch (getMotionName()) {
				// Within 150 there is a 5 in 100 roll per update to attack. If the roll fails, a
				// distance from 100 up to 400 walks. For example, at 120 a failed roll walks,
				// while at 90 the enemy stays unless it must turn.
				case "Wait":
					//君ちょっとこっち来なさい.
					if (lDistance < 150f && Random.Range(0, 100) < 5) {
						changeMotion("Attack");
					} else if (100f <= lDistance && lDistance < 400f) {
						changeMotion("Walk", 0, 3f);
					} else if (isTurnToPlayer) {
						changeMotion("Turn");
					}
					break;
				case "Turn":
					if (isEndMotion()) {
						changeMotion("Wait");
						// Facing flips only once the Turn motion ends, so each turn animation
						// flips it exactly once.
						Frip *= -1;
					}
					break;
				case "Walk":
					if (lDistance < 150f && Random.Range(0, 100) < 5) {
						changeMotion("Attack");
					} else if (lDistance < 100f) {
						// Walking stops below 100, matching Wait's lower bound, so between 100 and
						// 150 the enemy keeps walking while it rolls to attack.
						changeMotion("Wait", 0, 3f);
					} else if (isTurnToPlayer) {
						changeMotion("Turn");
					}
					break;
				case "Attack":
					if (isEndMotion()) {
						changeMotion("Wait");
					} else {
						switch (getKeyframe()) {
							case 5:
								if (isKeyFrame()) {
									var lHandPos = getPartPos(2);
									var lAtk = new AttackCollision(10f, lHandPos, 8f);
									// A player who is already bound is not hit by the punch.
									if (lPlayer.IsBinded == false && lPlayer.isHit(lAtk)) {
										//あたったら潜り込み状態へ
										EmitHitEffect(lHandPos);
										CameraSetting.setQuake(10, 1f);
										playSound("HeavyPunch" + Random.Range(0, 3).ToString("00"));
										// Random.Range(0, 2) returns 0 or 1, so half of the hits
										// damage the player and half bind them.
										switch (Random.Range(0, 2)) {
											case 0:
												// A matching Frip means both face the same way,
												// which picks the Back variants. A dead player gets
												// a Down motion instead of a damage motion.
												lPlayer.changeMotion(lPlayer.IsDead ? ((lPlayer.Frip == Frip) ? "DownBack" : "DownFront") : ((lPlayer.Frip == Frip) ? "DamageSmallBack" : "DamageSmallFront"), 0, is_force: true);
												break;
											case 1:
												var lArgs = new BindArgs();
												lArgs.BindMotion = "Press";
												lArgs.BindCount = 10;
												lArgs.BindedFrip = -1;
												lArgs.BindOffset = new Vector2(-36, -15);
												startBind_(lArgs);
												break;
										}
									}
								}
								break;

						}

					}
					break;
				case "Press":
					// When the bind ends, the enemy returns to Wait and exits early, which also
					// skips the movement switch for this update.
					if (!IsBind) {
						changeMotion("Wait");
						return;
					} else {
						if (isEndMotion()) {
							changeBindMotion_("Zutuki");

						}
					}
					break;
				case "Zutuki":
					if (!IsBind) {
						changeMotion("Wait");
						return;
					} else {
						switch (getKeyframe()) {
							// The headbutt lands on three keyframes, giving up to three hits per
							// loop; isKeyFrame limits each to the key's first frame.
							case 4:
							case 12:
							case 21:
								var lAtk = new AttackCollision(5f, getPartPos(2), 32f);
								if (isKeyFrame() && lPlayer.isHit(lAtk)) {
									// The effect appears 48 units below part 2, not at the hit
									// point.
									EmitHitEffect(getPartPos(2) + new Vector2(0f, -48f));
									CameraSetting.setQuake(10, 1f);
									playSound("HeavyPunch" + Random.Range(0, 3).ToString("00"));
								}
								break;
						}
					}
					break;
			}
		}

		switch (getMotionName()) {
			case "Wait":
			case "Turn":
			case "Press":
			case "Zutuki":
				mCollisionPoint.MoveHorizon = Frip * 0f;
				break;
			case "Walk":
				// Frip 1 faces -x, so negating it gives a forward step. For example, Frip 1 gives
				// MoveHorizon -1.
				mCollisionPoint.MoveHorizon = -Frip * 1f;
				break;
			case "Attack":
				switch (getKeyframe()) {
					// The lunge steps back slightly at keyframe 2, dashes at 10, then slows to 5
					// and 1. For example, with Frip -1, keyframe 3 gives +10, and all other frames
					// stop.
					case 2: mCollisionPoint.MoveHorizon = -Frip * -0.1f; break;
					case 3: mCollisionPoint.MoveHorizon = -Frip * 10f; break;
					case 4: mCollisionPoint.MoveHorizon = -Frip * 5f; break;
					case 5: mCollisionPoint.MoveHorizon = -Frip * 1f; break;
					default:
						mCollisionPoint.MoveHorizon = 0f;
						break;
				}
				break;
		}
	}

	/// <summary>
	/// 削除が実際に行われる直前の処理.
	/// オーバーライド必須
	/// 
	/// 重要
	/// ここではフラグを立てるなどの処理はあまり行わないこと.
	/// </summary>
	protected override void doDeleteProcess_() {
		CameraSetting.setQuake(10, 1f);
		playSound("FluidCrash");
		//パーティクル
		var lArgs = new CreateArgs();
		lArgs.ImageIndex = ParticleSystem.Type_Fluid;
		// Particles spawn in a 32 by 32 box starting at the collision point.
		lArgs.Position = new MinMaxVector3(mCollisionPoint.getPosition(), mCollisionPoint.getPosition() + new Vector3(32f, 32f, 0f));
		lArgs.Speed = new MinMaxVector3(new Vector3(6f, 10f), new Vector3(-6f, 20f));
		lArgs.Scale = new MinMaxVector3(new Vector2(1f, 1f), new Vector2(0f, 0f));
		lArgs.Life = new MinMaxFloat(10, 40);
		lArgs.ScaleFromTo = new MinMaxFloat(0.5f, 0.2f);
		lArgs.Angle = new MinMaxFloat(0f, 360f);
		lArgs.ColorFromTo = new MinMaxColor(new Color(0.93f, 0.89f, 0.69f, 0.75f), new Color(0.93f, 0.89f, 0.69f, 0.1f));
		lArgs.ShaderType = ShaderMgr.ShaderTypeId.AlphaBlend;
		// Emits 100 particles in one burst.
		ParticleMgr.Emit(lArgs, 100);
	}
}
