// The game part (src/) played through the running GameMain scene: keys held with the stand-in's
// Input, frames run, the characters read back.
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeFen;
using UnityEngine;
using Xunit;
using static GameFixture;
using Object = UnityEngine.Object;

[Collection("Game")]
public class GameTests : IDisposable
{
	readonly GameFixture mGame;
	public GameTests(GameFixture game) { mGame = game; }

	static readonly KeyCode[] sKeys = { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.Z, KeyCode.X, KeyCode.C };

	/// <summary>
	/// The game as it was found: keys up, no beams left to hit the next enemies, the camera still,
	/// a fresh scene with Nem at x 0 (in place of a Ryuzetu too).
	/// </summary>
	public void Dispose()
	{
		foreach (var k in sKeys) Input.SetKey(k, false);
		foreach (var b in Live<NemBeam>()) Object.Destroy(b.gameObject);
		CameraSetting.setQuake(0, 0);
		mGame.Restart();
	}

	static PlayerBase Player { get { return (PlayerBase)RootSystem.getPlayerObject(); } }
	static Vector3 Feet(CharaBase c) { return c.getCharaPoint().getPosition(); }
	static EnemyBase EnemyAt(float x) { return EnemyMgr.EnemyDollList.OrderBy(e => Mathf.Abs(e.transform.position.x - x)).First(); }
	static bool MagicCircleShown() { return EngineLoop.AllObjects.Any(o => o.name == "MagicCircle" && o.activeSelf); }

	static bool RunUntil(Func<bool> done, int max)
	{
		for (int i = 0; i < max && !done(); i++) EngineLoop.RunFrame();
		return done();
	}

	/// <summary>Down for one frame, then up for one, so the next press is a new push.</summary>
	static void Tap(KeyCode key)
	{
		Press(key);
		EngineLoop.RunFrame();
	}

	/// <summary>
	/// A fresh scene with the camera still (its shake draws random numbers), then the seed: the
	/// enemies' choices repeat from here.
	/// </summary>
	void freshScene(int seed)
	{
		mGame.Restart();
		CameraSetting.setQuake(0, 0);
		UnityEngine.Random.InitState(seed);
	}

	/// <summary>Up on the platform (y 130), out of the reach of the enemies below.</summary>
	static void standOnPlatform(CharaBase c)
	{
		c.getCharaPoint().transform.position = new Vector3(-150, 140, 0);
		Frames(10);
		Assert.Equal(130f, Feet(c).y, 0);
		Assert.False(c.isAir());
	}

	Ryuzetu swapInRyuzetu()
	{
		mGame.Restart();
		Object.Destroy(Player.gameObject);
		var ryu = new GameObject().AddComponent<Ryuzetu>();
		Frames(20);
		Assert.Same(ryu, Player);
		return ryu;
	}

	[Fact]
	public void GameMainLoadsTheMapPlaysTestBgmLoopedAndPlacesNemAndThreeEnemies()
	{
		var old = Player;
		Root.ResetScene();
		Assert.True(RunUntil(() => Player != old, 60));
		// The frame that built the scene: everyone stands where StartScene put them.
		Assert.Equal(0f, Player.transform.position.x);
		Assert.Equal(new[] { 200f, 400f, 900f }, Live<TestEnemy>().Select(e => e.transform.position.x).OrderBy(x => x));
		Assert.Equal(-1, Player.getMotion("NoSuchMotion"));

		var map = MelbeFen.Map.MapMgr.instance;
		var floors = map.FloorMgr.getFloorList();
		Assert.Equal(4, floors.Count);
		var through = floors.Single(f => f.isThrough());
		Assert.Equal(new Vector3(-400, 130, 0), through.getPosition());
		Assert.Equal(300f, through.getSize(), 2);
		var tiles = map.TileMgr.getTileList().Select(t => t.getTexture().getPath().Split('/').Last() + " " + t.Position.x + "," + t.Position.y);
		Assert.Equal(new[] { "Grass.spr -300,-52", "Grass.spr 500,-52", "Leaf.spr 300,60", "Rock.spr 900,12" }, tiles.OrderBy(s => s));

		var bgm = MelbeFen.Sound.BgmMgr.instance.getAudioSource(0);
		Assert.Equal("TestBGM", bgm.clip.name);
		Assert.True(bgm.isPlaying);
		Assert.True(bgm.loop);
		Assert.Equal(1f, bgm.volume);
		Frames(20);
	}

	[Fact]
	public void NemWalksDashesJumpsSteersLandsOnThePlatformDropsThroughItAndWalksUpTheSlope()
	{
		mGame.Restart();
		var nem = Player;
		// Right arrow: Frip 1, toward -x, 7 a frame walking and 12 dashing.
		Input.SetKey(KeyCode.RightArrow, true);
		Frames(10);
		Assert.Equal("Walk", nem.getMotionName());
		Assert.Equal(1, nem.Frip);
		float x = Feet(nem).x;
		Assert.InRange(x, -70f, -50f);
		Input.SetKey(KeyCode.C, true);
		Frames(10);
		Assert.Equal("Dash", nem.getMotionName());
		Assert.InRange(Feet(nem).x - x, -120f, -100f);
		Input.SetKey(KeyCode.C, false);

		// A jump with Right still held: he moves on in the air, up through the thin floor and onto it.
		Press(KeyCode.Z);
		Assert.Equal("JumpUp", nem.getMotionName());
		Assert.True(nem.isAir());
		x = Feet(nem).x;
		EngineLoop.RunFrame();
		Assert.Equal(-6f, Feet(nem).x - x, 2);
		Assert.True(RunUntil(() => !nem.isAir(), 60));
		Input.SetKey(KeyCode.RightArrow, false);
		Frames(5);
		Assert.Equal(130f, Feet(nem).y, 0);
		Assert.InRange(Feet(nem).x, -400f, -100f);
		Assert.StartsWith("Stand", nem.getMotionName());

		// Down + Z drops through it to the ground.
		Input.SetKey(KeyCode.DownArrow, true);
		Press(KeyCode.Z);
		Input.SetKey(KeyCode.DownArrow, false);
		EngineLoop.RunFrame();
		Assert.True(nem.isAir());
		Assert.Equal("JumpDown", nem.getMotionName());
		Assert.True(RunUntil(() => !nem.isAir(), 60));
		Assert.Equal(-20f, Feet(nem).y, 0);

		// Set down above the slope (1400,-20)-(1800,180): he lands on it and walks up it with Left.
		nem.getCharaPoint().transform.position = new Vector3(1600, 200, 0);
		EngineLoop.RunFrame();
		Assert.True(RunUntil(() => !nem.isAir(), 60));
		Assert.Equal(80f, Feet(nem).y, 0);
		Input.SetKey(KeyCode.LeftArrow, true);
		Frames(15);
		Assert.Equal(-1, nem.Frip);
		Assert.InRange(Feet(nem).x, 1660f, 1720f);
		Assert.Equal(-20f + (Feet(nem).x - 1400f) / 2f, Feet(nem).y, 0);
	}

	[Fact]
	public void XChainsFiveAttacksWhoseBeamsHomeOnTheNearestEnemyAndHeldXChargesTheCannon()
	{
		mGame.Restart();
		var nem = Player;
		standOnPlatform(nem);
		var target = EnemyAt(200);
		var others = EnemyMgr.EnemyDollList.Where(e => e != target).ToArray();
		var beams = new HashSet<NemBeam>();
		var motions = new List<string>();
		Action frame = () => {
			EngineLoop.RunFrame();
			beams.UnionWith(Live<NemBeam>());
			if (motions.LastOrDefault() != nem.getMotionName()) motions.Add(nem.getMotionName());
		};
		// Nem faces -x, away from every enemy: only a beam that turns back can reach one.
		Assert.Equal(1, nem.Frip);
		for (int i = 0; i < 4; i++) {
			Press(KeyCode.X);
			for (int f = 0; f < 7; f++) frame();
		}
		// The fifth press stays down: Attack4 holds keyframes 4..5 while the beams fly and land.
		Input.SetKey(KeyCode.X, true);
		for (int f = 0; f < 30 && !(nem.getMotionName() == "Attack4" && nem.getKeyframe() >= 4); f++) frame();
		for (int f = 0; f < 100; f++) {
			frame();
			Assert.Equal("Attack4", nem.getMotionName());
			Assert.InRange(nem.getKeyframe(), 4, 5);
		}
		Assert.Equal(new[] { "Attack0", "Attack1", "Attack2", "Attack3", "Attack4" }, motions);
		Assert.Equal(5, beams.Count);
		Assert.Empty(Live<NemBeam>());
		Assert.Equal(50f, target.HP);
		Assert.All(others, e => Assert.Equal(100f, e.HP));
		Assert.Equal(CameraSetting.GetPosition(), RootSystem.Camera.transform.position);

		// Letting go fires the cannon: the circle, five beams at once, the camera shaking.
		Input.SetKey(KeyCode.X, false);
		Assert.True(RunUntil(() => Live<NemBeam>().Length > 0, 20));
		Assert.Equal(5, Live<NemBeam>().Length);
		Assert.True(MagicCircleShown());
		float shake = 0;
		for (int f = 0; f < 5; f++) {
			EngineLoop.RunFrame();
			shake = Mathf.Max(shake, (RootSystem.Camera.transform.position - CameraSetting.GetPosition()).magnitude);
		}
		Assert.InRange(shake, 1f, 15f);
	}

	[Fact]
	public void CHeldWithXStartsTheDashAttackWhichFiresFiveBeamsAtOnce()
	{
		mGame.Restart();
		var nem = Player;
		standOnPlatform(nem);
		Input.SetKey(KeyCode.C, true);
		Press(KeyCode.X);
		Assert.Equal("DashAttack", nem.getMotionName());
		Assert.Empty(Live<NemBeam>());
		Assert.True(RunUntil(() => Live<NemBeam>().Length > 0, 40));
		Assert.Equal(5, Live<NemBeam>().Length);
		Assert.True(RunUntil(() => nem.getMotionName() != "DashAttack", 40));
		Assert.Equal("Stand1", nem.getMotionName());
	}

	[Fact]
	public void AComboPressIsKeptForItsMotionChainsFromKeyframe3AndIsNotCarriedIntoTheNext()
	{
		mGame.Restart();
		var nem = Player;
		standOnPlatform(nem);
		// The press that starts Attack0 is not kept for it: Attack0 runs out into Stand0.
		Press(KeyCode.X);
		Assert.Equal("Attack0", nem.getMotionName());
		Assert.True(RunUntil(() => nem.getMotionName() != "Attack0", 60));
		Assert.Equal("Stand0", nem.getMotionName());

		// A press on keyframe 1 waits for keyframe 3, then Attack1 runs out without Attack2.
		Tap(KeyCode.X);
		Press(KeyCode.X);
		Assert.Equal(1, nem.getKeyframe());
		int lastKey = -1;
		Assert.True(RunUntil(() => {
			if (nem.getMotionName() == "Attack0") lastKey = nem.getKeyframe();
			return nem.getMotionName() != "Attack0";
		}, 60));
		Assert.Equal("Attack1", nem.getMotionName());
		Assert.Equal(3, lastKey);
		Assert.True(RunUntil(() => nem.getMotionName() != "Attack1", 60));
		Assert.Equal("Stand1", nem.getMotionName());
	}

	[Fact]
	public void AHeldJumpKeyJumpsOnceAndAPushAfterOneFrameUpJumpsAgain()
	{
		mGame.Restart();
		var nem = Player;
		standOnPlatform(nem);
		Input.SetKey(KeyCode.Z, true);
		int takeOffs = 0;
		bool air = false;
		for (int f = 0; f < 80; f++) {
			EngineLoop.RunFrame();
			if (nem.isAir() && !air) takeOffs++;
			air = nem.isAir();
		}
		Assert.Equal(1, takeOffs);
		Assert.False(nem.isAir());
		Input.SetKey(KeyCode.Z, false);
		EngineLoop.RunFrame();
		Assert.False(nem.isAir());
		Input.SetKey(KeyCode.Z, true);
		EngineLoop.RunFrame();
		Assert.True(nem.isAir());
		Assert.Equal("JumpUp", nem.getMotionName());
	}

	[Fact]
	public void IsHitTakesTheDamageOnlyWhenTheCirclesOverlapAndTheTargetIsNotInvincible()
	{
		mGame.Restart();
		var enemy = EnemyAt(900);
		var c = enemy.Collision.Position;
		// Radii 64 + 10: 74 apart only touch.
		Assert.False(enemy.isHit(new AttackCollision(30, c + new Vector3(74, 0, 0), 10)));
		Assert.Equal(100f, enemy.HP);
		Assert.True(enemy.isHit(new AttackCollision(30, c + new Vector3(73, 0, 0), 10)));
		Assert.Equal(70f, enemy.HP);
		enemy.Invincible = true;
		Assert.False(enemy.isHit(new AttackCollision(30, c, 10)));
		Assert.Equal(70f, enemy.HP);
		enemy.Invincible = false;
	}

	[Fact]
	public void AnEnemyAtZeroHpIsNoTargetAndBurstsPlaysFluidCrashAndIsRemoved()
	{
		mGame.Restart();
		var mid = EnemyAt(400);
		var far = EnemyAt(900);
		var near900 = new Vector3(800, 0, 0);
		Assert.Same(far, EnemyMgr.GetNearestEnemy(near900));
		Assert.Same(EnemyAt(200), EnemyMgr.GetNearestEnemy(new Vector3(-500, 0, 0)));

		Assert.True(far.isHit(new AttackCollision(100, far.Collision.Position, 1)));
		Assert.True(far.IsDead);
		Assert.False(far.isHit(new AttackCollision(100, far.Collision.Position, 1)));
		Assert.Equal(0f, far.HP);
		Assert.Same(mid, EnemyMgr.GetNearestEnemy(near900));

		EngineLoop.RunFrame();
		Assert.True(far == null);
		Assert.Equal(2, EnemyMgr.EnemyDollList.Count);
		Assert.Equal(2, Live<TestEnemy>().Length);
		Assert.True(Playing("FluidCrash"));
		Assert.True(Live<MelbeFen.Particle.ParticleElement>().Count(p => p.gameObject.activeSelf && p.getTexture().getPath().EndsWith("Fluid.spr")) >= 100);
	}

	[Fact]
	public void TestEnemyTurnsWalksToNemAttacksAndItsPinBreaksOnTheTenthXPress()
	{
		freshScene(10);
		var nem = Player;
		var enemy = EnemyAt(200);
		var seen = new HashSet<string>();
		Func<Func<bool>, int, bool> play = (done, max) => RunUntil(() => {
			seen.UnionWith(EnemyMgr.EnemyDollList.Select(e => e.getMotionName()));
			return done();
		}, max);
		Frames(30);
		Assert.Equal("Walk", enemy.getMotionName());
		Assert.Equal(1, enemy.Frip);
		Assert.InRange(enemy.transform.position.x, 140f, 190f);

		// Nem dashes past it to +x: it turns round and comes after him.
		Input.SetKey(KeyCode.LeftArrow, true);
		Input.SetKey(KeyCode.C, true);
		Assert.True(RunUntil(() => nem.transform.position.x > enemy.transform.position.x + 60, 60));
		Input.SetKey(KeyCode.LeftArrow, false);
		Input.SetKey(KeyCode.C, false);
		Assert.True(play(() => enemy.Frip == -1, 60));
		Assert.Contains("Turn", seen);
		Assert.True(play(() => enemy.getMotionName() == "Walk", 20));
		float x = enemy.transform.position.x;
		Assert.True(play(() => nem.getMotionName().StartsWith("Damage"), 200));
		Assert.True(enemy.transform.position.x > x);
		Assert.Contains("Attack", seen);
		Assert.True(play(() => nem.getMotionName() == "Stand0", 30));

		// A pin: Press, then Zutuki, until the tenth X press.
		Assert.True(play(() => nem.getMotionName() == "TestEnemyPress", 200));
		Assert.True(nem.IsBinded);
		var binder = EnemyMgr.EnemyDollList.Single(e => e.IsBind);
		Assert.Equal("Press", binder.getMotionName());
		Assert.True(play(() => nem.getMotionName() == "TestEnemyZutuki", 40));
		Assert.Equal("Zutuki", binder.getMotionName());
		// The headbutt hits on keyframes 4, 12 and 21, once each however long the key lasts.
		float hp = nem.HP;
		Assert.True(play(() => binder.getKeyframe() == 21, 100));
		Frames(2);
		Assert.Equal(hp - 15, nem.HP);
		for (int i = 0; i < 9; i++) Tap(KeyCode.X);
		Assert.True(nem.IsBinded);
		Assert.Equal("TestEnemyZutuki", nem.getMotionName());
		Press(KeyCode.X);
		Assert.False(nem.IsBinded);
		Assert.False(binder.IsBind);
		Assert.Equal("Stand0", nem.getMotionName());
		Assert.False(nem.IsDead);
		// Freed, he stands on the ground floor where he was held.
		Frames(5);
		Assert.False(nem.isAir());
		Assert.Equal(-20f, Feet(nem).y, 0);
	}

	[Fact]
	public void NemHeadbuttedToDeathInAPinIsLetGoThenTheSceneFadesOutIsRebuiltAndFadesIn()
	{
		freshScene(8);
		var nem = Player;
		var fader = MelbeFen.Graphic.Fader.instance;
		Assert.True(RunUntil(() => nem.getMotionName() == "DamageSmallBack", 100));
		Assert.True(RunUntil(() => nem.getMotionName() == "TestEnemyZutuki", 200));
		var binder = EnemyMgr.EnemyDollList.Single(e => e.IsBind);
		var oldEnemies = EnemyMgr.EnemyDollList.ToArray();
		Assert.True(RunUntil(() => nem.IsDead, 1000));
		EngineLoop.RunFrame();
		Assert.False(nem.IsBinded);
		Assert.False(binder.IsBind);
		Assert.Equal("DownFront", nem.getMotionName());

		// The fade starts once the down motion has played out, and the rebuild waits for black.
		int down = 0;
		Assert.True(RunUntil(() => { down++; return fader.Alpha > 0; }, 60));
		Assert.True(down >= 8);
		Assert.Equal("DownFront", nem.getMotionName());
		Assert.True(nem.Invincible);
		float max = 0;
		Assert.True(RunUntil(() => { max = Mathf.Max(max, fader.Alpha); return Player != nem; }, 20));
		Assert.Equal(1f, Mathf.Max(max, fader.Alpha));
		Assert.True(nem == null);
		Assert.All(oldEnemies, e => Assert.True(e == null));
		Assert.Single(Live<Nem>());
		Assert.Equal(3, Live<TestEnemy>().Length);
		EngineLoop.RunFrame();
		Assert.Equal(3, EnemyMgr.EnemyDollList.Count);
		Assert.All(EnemyMgr.EnemyDollList, e => Assert.Equal(100f, e.HP));
		Assert.True(RunUntil(() => fader.Alpha == 0, 12));
		Assert.Equal(100f, Player.HP);
	}

	[Fact]
	public void ARebuildDuringAPinLeavesTheNewNemAlone()
	{
		freshScene(3);
		Assert.True(RunUntil(() => Player.IsBinded, 100));
		mGame.Restart();
		var nem = Player;
		Assert.False(nem.IsBinded);
		Assert.Equal(1, nem.Frip);
		Assert.Equal(0f, Feet(nem).x);
		Assert.Equal("Stand0", nem.getMotionName());
	}

	[Fact]
	public void AKillingBlowFromBehindKnocksNemDownBack()
	{
		freshScene(8);
		var nem = Player;
		Assert.True(nem.isHit(new AttackCollision(90, nem.Collision.Position, 1)));
		Assert.True(RunUntil(() => nem.getMotionName() != "Stand0", 100));
		Assert.Equal("DownBack", nem.getMotionName());
		Assert.True(nem.IsDead);
		EngineLoop.RunFrame();
		Assert.True(nem.Invincible);
	}

	[Fact]
	public void RyuzetuInNemsPlaceWalksDashesJumpsOntoThePlatformDropsAndChainsFiveAttacks()
	{
		var ryu = swapInRyuzetu();
		Assert.False(ryu.isAir());
		Input.SetKey(KeyCode.RightArrow, true);
		Frames(10);
		Assert.Equal("Walk", ryu.getMotionName());
		Assert.InRange(Feet(ryu).x, -70f, -50f);
		float x = Feet(ryu).x;
		Input.SetKey(KeyCode.C, true);
		Frames(5);
		Assert.Equal("Dash", ryu.getMotionName());
		Assert.InRange(Feet(ryu).x - x, -60f, -50f);
		Input.SetKey(KeyCode.C, false);
		Press(KeyCode.Z);
		Assert.Equal("JumpUp", ryu.getMotionName());
		Assert.True(RunUntil(() => !ryu.isAir(), 60));
		Input.SetKey(KeyCode.RightArrow, false);
		Assert.Equal(130f, Feet(ryu).y, 0);
		Assert.InRange(Feet(ryu).x, -400f, -100f);

		Input.SetKey(KeyCode.DownArrow, true);
		Press(KeyCode.Z);
		Input.SetKey(KeyCode.DownArrow, false);
		Assert.True(RunUntil(() => ryu.getMotionName() == "JumpDown", 5));
		Assert.True(RunUntil(() => !ryu.isAir(), 60));
		Assert.Equal(-20f, Feet(ryu).y, 0);
		Frames(5);

		var motions = new List<string>();
		for (int i = 0; i < 5; i++) {
			Press(KeyCode.X);
			for (int f = 0; f < 4; f++) {
				EngineLoop.RunFrame();
				if (motions.LastOrDefault() != ryu.getMotionName()) motions.Add(ryu.getMotionName());
			}
		}
		Assert.Equal(new[] { "Attack0", "Attack1", "Attack2", "Attack3", "Attack4" }, motions);
	}

	[Fact]
	public void RyuzetuChainsAtOnceOnAPressInHisAttackAndOnePressGoesOneStep()
	{
		var ryu = swapInRyuzetu();
		standOnPlatform(ryu);
		Press(KeyCode.X);
		Assert.Equal("Attack0", ryu.getMotionName());
		Assert.True(RunUntil(() => ryu.getMotionName() != "Attack0", 60));
		Assert.Equal("Stand0", ryu.getMotionName());

		// No keyframe to wait for: Attack1 follows within the two-frame blend.
		Tap(KeyCode.X);
		Press(KeyCode.X);
		Assert.Equal(1, ryu.getKeyframe());
		Assert.True(RunUntil(() => ryu.getMotionName() == "Attack1", 3));
		Assert.True(RunUntil(() => ryu.getMotionName() != "Attack1", 60));
		Assert.Equal("Stand1", ryu.getMotionName());
	}
}
