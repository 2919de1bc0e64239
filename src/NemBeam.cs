/*
 * A homing projectile. Awake sets up an additive trail and hit sounds and zeroes Speed, and Start
 * emits a one-off burst of ring and light particles. Each Update then pushes wind, steers Speed
 * toward the nearest enemy, sprays trail particles and tests for a hit. After that it either moves
 * by Speed or destroys itself once its life counter runs out. Hit tests and particles use
 * bulletPos, which is position plus Speed, one step ahead of the beam. A hit plays a random punch
 * sound, spawns hit effects, shakes the camera and destroys the beam.
 */
using MelbeFen;
using MelbeFen.Collision;
using MelbeFen.Graphic;
using static MelbeFen.Math;
using MelbeFen.Object;
using MelbeFen.Particle;
using UnityEngine;

public class NemBeam : PlayObject {
	TrailRenderer mTrailRenderer = null;
	AnimTexture mImage = null;
	/// <summary>
	/// Frame counter checked with a post-decrement in Update. Starting at 50, the beam moves for 51
	/// frames and is destroyed on the 52nd Update, when the old value read is -1.
	/// </summary>
	int mLife = 50;

	public override void Awake() {
		base.Awake();

		mTrailRenderer = this.gameObject.AddComponent<TrailRenderer>();
		mImage = new AnimTexture("data/Doll/Nem/image/Beam.spr", 1, Vector2.zero);

		mTrailRenderer.material.shader = ShaderMgr.getShader(ShaderMgr.ShaderTypeId.Add);
		mTrailRenderer.material.mainTexture = mImage.getImage(0);
		mTrailRenderer.material.color = new Color(1, 1, 1, 1);
		mTrailRenderer.startColor = new Color(1, 1, 1, 1);
		// Alpha goes from 1 at the head to 0 at the tail, so the trail fades out along its length.
		mTrailRenderer.endColor = new Color(1, 1, 1, 0);
		mTrailRenderer.startWidth = 32; //１点に対しての初期幅
		mTrailRenderer.time = 0.5f; //Trailが消えるまでの時間

		// These three keys match the names damageCollision_ builds from HeavyPunch plus a random
		// two-digit 00 to 02.
		loadSound("HeavyPunch00", "Eodem/Sound/Damage/HeavyPunch00");
		loadSound("HeavyPunch01", "Eodem/Sound/Damage/HeavyPunch01");
		loadSound("HeavyPunch02", "Eodem/Sound/Damage/HeavyPunch02");

		// With Speed zero here, pos1 in Start is the spawn position unless Speed is set between
		// Awake and Start.
		Speed = Vector3.zero;
	}

	public override void Start() {
		base.Start();
		Vector3 pos1 = this.transform.position + new Vector3(Speed.x, Speed.y);

		{
			// One args object serves all three emits, and each block assigns the same fields, so
			// no setting carries over from the emit before it.
			CreateArgs args = new CreateArgs();
			args.ImageIndex = ParticleSystem.Type_Ring;
			args.Position = new MinMaxVector3(pos1 - new Vector3(5, 5), pos1 + new Vector3(5, 5));
			args.Speed = new MinMaxVector3(new Vector3(-1, -1), new Vector3(1, 1));
			args.Life = new MinMaxFloat(5, 10);
			args.Scale = new MinMaxVector3(new Vector2(0.25f, 0.5f));
			args.ScaleFromTo = new MinMaxFloat(0.25f, 2);
			args.Gravity = new MinMaxFloat(0);
			args.ColorFromTo = new MinMaxColor(new Color(0.9f, 0.9f, 1, 1), new Color(0.5f, 0.1f, 1, 0));
			args.Order = new MinMaxFloat(10000);
			args.ShaderType = ShaderMgr.ShaderTypeId.Add;
			ParticleMgr.Emit(args, 1);

			args.ImageIndex = ParticleSystem.Type_Light;
			args.Position = new MinMaxVector3(pos1);
			args.Speed = new MinMaxVector3(Vector3.zero);
			args.Life = new MinMaxFloat(5, 10);
			args.Scale = new MinMaxVector3(Vector2.one * 0.5f, Vector2.one);
			args.ScaleFromTo = new MinMaxFloat(0.25f, 1);
			args.Gravity = new MinMaxFloat(0);
			args.ColorFromTo = new MinMaxColor(Color.white, new Color(0, 0.5f, 1, 0));
			args.Order = new MinMaxFloat(10000);
			args.ShaderType = ShaderMgr.ShaderTypeId.Add;
			ParticleMgr.Emit(args, 2);

			args.ImageIndex = ParticleSystem.Type_Light;
			args.Position = new MinMaxVector3(pos1);
			args.Speed = new MinMaxVector3(Vector3.zero);
			args.Life = new MinMaxFloat(5, 10);
			args.Scale = new MinMaxVector3(Vector2.one * 0.5f, Vector2.one * 2);
			args.ScaleFromTo = new MinMaxFloat(0.25f, 1);
			args.Gravity = new MinMaxFloat(0);
			args.ColorFromTo = new MinMaxColor(new Color(0, 0.5f, 1, 1), new Color(0, 0, 1, 0));
			args.Order = new MinMaxFloat(10000);
			args.ShaderType = ShaderMgr.ShaderTypeId.Add;
			ParticleMgr.Emit(args, 2);
		}
	}

	public override void Update() {
		base.Update();
		// Sampled one step ahead: the Translate(Speed) at the end of Update moves the beam here,
		// so hits and particles land where the beam is about to be.
		Vector3 bulletPos = this.transform.position + new Vector3(Speed.x, Speed.y);

		{
			var wind = new MelbeFen.Map.WindMgr.WindInfo();
			wind.Type = MelbeFen.Map.WindMgr.WindInfo.TypeId.cDirectionalCircle;
			wind.Pos = this.gameObject.transform.position;
			wind.Size = Vector2.one * 256;
			wind.Power = 1;
			// Maps the unit heading from -1..1 to 0..1 per axis. Heading right, (1,0), gives
			// (1,0.5). With Speed zero, normalized is the zero vector and the direction is
			// (0.5,0.5).
			wind.Direction = new Vector2(0.5f, 0.5f) + new Vector2(Speed.x, Speed.y).normalized * 0.5f;
			MelbeFen.Map.MapMgr.instance.WindMgr.addWind(wind);
		}

		// Homing adds 2 toward the target and then damps by 0.9. With a steady direction the speed
		// settles where v = 0.9(v + 2), at 18 units per frame. Without a target, Speed keeps its
		// value.
		EnemyBase target = EnemyMgr.GetNearestEnemy(bulletPos);
		if (target) {
			Vector2 dir = target.Collision.Position - this.transform.position;
			Speed += dir.normalized * 2;
			Speed *= 0.9f;
		}

		{
			// Only the color changes between these two emits, giving two violet and two cyan
			// particles scattered within 5 of bulletPos.
			CreateArgs args = new CreateArgs();

			args.ImageIndex = ParticleSystem.Type_Circle;
			args.Position = new MinMaxVector3(bulletPos - new Vector3(5, 5), bulletPos + new Vector3(5, 5));
			args.Speed = new MinMaxVector3(new Vector3(-5, -5), new Vector3(5, 5));
			args.Life = new MinMaxFloat(2, 20);
			args.Scale = new MinMaxVector3(new Vector2(1, 1), new Vector2(0, 0));
			args.ScaleFromTo = new MinMaxFloat(0.5f, 0.4f);
			args.Angle = new MinMaxFloat(0, 360);
			args.Gravity = new MinMaxFloat(0.2f);
			args.Order = new MinMaxFloat(10000);
			args.ColorFromTo = new MinMaxColor(new Color(0.9f, 0.5f, 1, 0.5f), new Color(0.5f, 0.1f, 1, 0));
			args.ShaderType = ShaderMgr.ShaderTypeId.Add;
			ParticleMgr.Emit(args, 2);

			args.ColorFromTo = new MinMaxColor(new Color(0.5f, 0.9f, 1, 0.5f), new Color(0.1f, 0.5f, 1, 0));
			ParticleMgr.Emit(args, 2);
		}

		{
			CreateArgs args = new CreateArgs();

			args.ImageIndex = ParticleSystem.Type_Circle;
			args.Position = new MinMaxVector3(bulletPos);
			// Speeds range from still to the beam's own Speed, so these shrinking particles drift
			// along its path instead of spreading.
			args.Speed = new MinMaxVector3(Vector3.zero, Speed);
			args.Life = new MinMaxFloat(3, 5);
			args.Scale = new MinMaxVector3(new Vector2(1, 1), new Vector2(0.5f, 0.5f));
			args.ScaleFromTo = new MinMaxFloat(1f, 0.0f);
			args.Gravity = new MinMaxFloat(0.1f);
			args.Order = new MinMaxFloat(10000);
			args.ColorFromTo = new MinMaxColor(new Color(0.9f, 0.9f, 1, 0.1f), new Color(0.5f, 0.1f, 1, 0));
			args.ShaderType = ShaderMgr.ShaderTypeId.Add;
			MelbeFen.Particle.ParticleMgr.Emit(args, 5);
		}

		// Damage 10 and size 20. Because dir is zero, a hit enemy's speed is set to zero.
		damageCollision_(bulletPos, 10, 20, Vector2.zero);

		// The hit test may already have called Destroy this frame. Unity defers destruction to the
		// end of the frame, so this branch still runs.
		if (mLife-- < 0) {
			Destroy(this.gameObject);
		}
		else {
			this.transform.Translate(Speed);
		}
	}

	void OnDestroy() {
		// The trail's material is this beam's own copy, made through the renderer in Awake.
		Destroy(mTrailRenderer.material);
	}

	/// <summary>
	/// For each enemy that isHit reports, this plays a sound, sets the enemy's speed to dir, emits
	/// hit particles, shakes the camera and destroys the beam. Because Destroy is deferred, the
	/// loop continues and every enemy overlapping the collision this frame is hit.
	/// </summary>
	private void damageCollision_(Vector2 pos, float damage, float size, Vector2 dir) {
		var collision = new AttackCollision(damage, pos, size);
		DebugDraw.AddSphere(pos, size, new Color(0, 0, 1, 0.1f));

		foreach (var target in EnemyMgr.EnemyDollList) {
			if (target.isHit(collision)) {
				// Random.Range with int arguments excludes the upper bound, so this yields 0 to 2,
				// formatted as 00 to 02.
				playSound("HeavyPunch" + UnityEngine.Random.Range(0, 3).ToString("00"));
				target.getCharaPoint().Speed.x = dir.x;
				target.getCharaPoint().Speed.y = dir.y;

				PlayerBase.EmitHitEffect(pos);
				//パーティクル
				{
					CreateArgs args = new CreateArgs();
					args.ImageIndex = ParticleSystem.Type_Circle;
					args.Position = new MinMaxVector3(pos - new Vector2(5, 5), pos + new Vector2(5, 5));
					args.Speed = new MinMaxVector3(new Vector3(-1, -1), new Vector3(1, 1));
					args.Life = new MinMaxFloat(5, 10);
					args.Scale = new MinMaxVector3(new Vector2(1, 1), new Vector2(0.5f, 0.5f));
					args.ScaleFromTo = new MinMaxFloat(2, 5);
					args.Gravity = new MinMaxFloat(0);
					args.Order = new MinMaxFloat(10000);
					args.ColorFromTo = new MinMaxColor(new Color(0.9f, 0.9f, 1, 0.5f), new Color(0.5f, 0.1f, 1, 0));
					args.ShaderType = ShaderMgr.ShaderTypeId.Add;
					MelbeFen.Particle.ParticleMgr.Emit(args, 5);
				}

				//パーティクル
				{
					CreateArgs args = new CreateArgs();
					args.ImageIndex = ParticleSystem.Type_Circle;
					args.Position = new MinMaxVector3(pos - new Vector2(5, 5), pos + new Vector2(5, 5));
					args.Speed = new MinMaxVector3(new Vector3(-10, -10), new Vector3(10, 10));
					args.Life = new MinMaxFloat(2, 20);
					args.Scale = new MinMaxVector3(new Vector2(1, 1), new Vector2(0.2f, 0.2f));
					args.ScaleFromTo = new MinMaxFloat(1f, 0.0f);
					args.Angle = new MinMaxFloat(0, 360);
					args.Gravity = new MinMaxFloat(0.2f);
					args.Order = new MinMaxFloat(10000);
					args.ColorFromTo = new MinMaxColor(new Color(0.9f, 0.9f, 1, 1), new Color(0.5f, 0.1f, 1, 0));
					args.ShaderType = ShaderMgr.ShaderTypeId.Add;
					ParticleMgr.Emit(args, 10);
				}
				{
					CreateArgs args = new CreateArgs();
					args.ImageIndex = ParticleSystem.Type_Light;
					args.Position = new MinMaxVector3(pos);
					args.Speed = new MinMaxVector3(Vector3.zero);
					args.Life = new MinMaxFloat(5, 10);
					args.Scale = new MinMaxVector3(Vector2.one * 0.5f, Vector2.one * 2);
					args.ScaleFromTo = new MinMaxFloat(0.25f, 1);
					args.Gravity = new MinMaxFloat(0);
					args.Order = new MinMaxFloat(10000);
					args.ColorFromTo = new MinMaxColor(new Color(0, 0.5f, 1, 1), new Color(0, 0, 1, 0));
					args.ShaderType = ShaderMgr.ShaderTypeId.Add;
					ParticleMgr.Emit(args, 2);
				}
				CameraSetting.setQuake(5, 1);
				Destroy(gameObject);
			}
		}
	}

}
