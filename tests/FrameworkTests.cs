/*
 * Runs the game framework inside one shared, running game and checks several areas. It covers
 * binary read and write, floor ray casts and point physics, map and motion data, sprite frames,
 * keyboard edge states, pooled particles, the fader, the wind field and tile sway, the math
 * helpers and the camera. GameFixture.Frames advances the game, so most assertions come after a
 * set number of frames. Tests that change shared state restore it in finally blocks. Floors are
 * deleted, fader and scroll limits are reset, or the map is reloaded from cMap. Three tests call
 * mGame.Restart first, so that a scene reset in the middle of the test cannot reload what they set
 * up.
 */
using System.IO;
using System.Linq;
using MelbeFen;
using MelbeFen.Basis;
using MelbeFen.Device;
using MelbeFen.Graphic;
using MelbeFen.Map;
using MelbeFen.Particle;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs the tests of one collection one at a time and gives them the same fixture instance.
/// State left by one test is therefore seen by the next.
/// </summary>
[Collection("Game")]
public class FrameworkTests
{
	readonly GameFixture mGame;
	public FrameworkTests(GameFixture game) { mGame = game; }

	/// <summary>
	/// Reloaded in finally blocks after tests that replace or change the map's floors and tiles.
	/// </summary>
	const string cMap = "data/Map/PlayerTestField/Mofa.mapdata";

	[Fact]
	public void BinaryDataReadsBackEveryWidthLittleEndianAndAMissingFileIsEmpty()
	{
		var data = new BinaryData();
		// Eighteen bytes in total: 1 + 1 + 2 + 2 + 4 + 4 + 4.
		data.writeUnSigned1byte(255); data.writeUnSigned1byte(0x80);
		data.writeUnSigned2byte(65535); data.writeSigned2byte(-32768);
		data.writeUnSigned4byte(0xFFFFFFFE); data.writeSigned4byte(int.MinValue);
		data.writeSigned4byte(0x01020304);
		string path = Path.GetTempFileName();
		try {
			data.save(path);
			// The last value starts at offset 14 (1+1+2+2+4+4). 0x01020304 stored low byte first
			// gives 4, 3, 2, 1.
			Assert.Equal(new byte[] { 4, 3, 2, 1 }, File.ReadAllBytes(path).Skip(14).ToArray());
			var read = new BinaryData(path);
			Assert.Equal(18, read.getSize());
			Assert.Equal(255, read.readUnSigned1byte());
			// The byte written as 0x80 unsigned reads back as -128 when read as signed.
			Assert.Equal(-128, read.readSigned1byte());
			Assert.Equal(65535, read.readUnSigned2byte());
			Assert.Equal(-32768, read.readSigned2byte());
			Assert.Equal(0xFFFFFFFEu, read.readUnSigned4byte());
			Assert.Equal(int.MinValue, read.readSigned4byte());
			// Four bytes are still unread here, so the data is not yet at its end.
			Assert.False(read.isEOF());
			Assert.Equal(0x01020304, read.readSigned4byte());
			Assert.True(read.isEOF());
			// Past the end reads zero bytes.
			Assert.Equal(0, read.readSigned2byte());
		} finally { File.Delete(path); }

		// A path with no file gives empty data instead of an exception.
		var missing = new BinaryData("data/Map/NoSuchMap.floor");
		Assert.Equal(0, missing.getSize());
		Assert.True(missing.isEOF());
	}

	// Two floors far from the map, from x 5000 to 5200: the lower one at y 1000 is added first.
	static Floor[] addTwoFloors_(bool upper_through)
	{
		var fm = MapMgr.instance.FloorMgr;
		// Each floor starts at the given position and runs along the given vector, here 200 to the
		// right.
		fm.entryFloor(new Vector3(5000, 1000, 0), new Vector3(200, 0, 0));
		fm.entryFloor(new Vector3(5000, 1100, 0), new Vector3(200, 0, 0));
		var list = fm.getFloorList();
		list[list.Count - 1].setThrough(upper_through);
		// Takes the last two entries of the list, which relies on entryFloor appending in call
		// order.
		return new[] { list[list.Count - 2], list[list.Count - 1] };
	}

	static void deleteFloors_(Floor[] floors)
	{
		// Called from finally blocks, so floors added by a failed test do not stay in the shared
		// map.
		foreach (var f in floors) MapMgr.instance.FloorMgr.deleteFloor(f);
	}

	[Fact]
	public void RayCastFloorModesPickFirstNearestFarthestAndPushOutCheckUsesMargin()
	{
		var fm = MapMgr.instance.FloorMgr;
		var floors = addTwoFloors_(false);
		try {
			// The ray runs from y 1200 down to y 900, so it crosses both floors: the upper one at
			// 1100, then the lower one at 1000.
			var down = new Vector3(0, -300, 0);
			var info = new FloorMgr.HitInfo();
			// cFirstHit returns the lower floor, the one added first, even though the upper floor
			// is nearer to the ray's start.
			Assert.Same(floors[0], fm.rayCastFloor(ref info, new Vector3(5100, 1200, 0), down, FloorMgr.RayCastMode.cFirstHit));
			Assert.Equal(1000, info.HitPosition.y, 3);
			Assert.Same(floors[1], fm.rayCastFloor(ref info, new Vector3(5100, 1200, 0), down, FloorMgr.RayCastMode.cNearest));
			Assert.Equal(new Vector3(5100, 1100, 0), info.HitPosition);
			Assert.Equal(200, info.ContactAmount, 3);
			Assert.Same(floors[0], fm.rayCastFloor(ref info, new Vector3(5100, 1200, 0), down, FloorMgr.RayCastMode.cFarthest));
			Assert.Equal(1000, info.HitPosition.y, 3);
			// Past the floors' end nothing is hit, and info keeps what it had.
			Assert.Null(fm.rayCastFloor(ref info, new Vector3(5300, 1200, 0), down, FloorMgr.RayCastMode.cNearest));
			Assert.Equal(1000, info.HitPosition.y, 3);
			// A ray starting on a floor's line does not hit that floor.
			Assert.Same(floors[0], fm.rayCastFloor(ref info, new Vector3(5100, 1100, 0), down, FloorMgr.RayCastMode.cNearest));

			// With margin 3, a point 2 above the floor touches it and one 4 above does not.
			Assert.True(fm.collisionFloor(floors[0], new Vector3(5100, 1002, 0), 3));
			Assert.False(fm.collisionFloor(floors[0], new Vector3(5100, 1004, 0), 3));
			// The margin also reaches past the floor's end at x 5200: 4 beyond touches with margin
			// 5, and 6 beyond does not.
			Assert.True(fm.collisionFloor(floors[0], new Vector3(5204, 1000, 0), 5));
			Assert.False(fm.collisionFloor(floors[0], new Vector3(5206, 1000, 0), 5));
		} finally { deleteFloors_(floors); }
	}

	[Fact]
	public void PointBodyRisesThroughPassThroughFloorLandsOnItAndDropsWithIsFall()
	{
		// A fresh scene: a scene reset (Nem beaten) would reload the floors under the test.
		mGame.Restart();
		var floors = addTwoFloors_(true);
		var go = new GameObject("TestPoint");
		try {
			// Starts at y 1050, between the lower floor (1000) and the pass-through upper floor
			// (1100).
			go.transform.position = new Vector3(5100, 1050, 0);
			var point = go.AddComponent<MelbeFen.Collision.PhysPoint>();
			// One frame passes before Speed is set, so the body has been stepped once at its start
			// position.
			GameFixture.Frames(1);
			// Moves up 20 a frame, so it crosses y 1100 from below, where only a pass-through
			// floor lets it by.
			point.Speed = new Vector3(0, 20, 0);
			float top = 0;
			for (int i = 0; i < 50; i++) {
				GameFixture.Frames(1);
				top = Mathf.Max(top, point.getPosition().y);
			}
			// Above 1150 means it passed the upper floor rather than stopping under it. It then
			// fell back and landed on top of that floor at 1100.
			Assert.True(top > 1150, "rose through the pass-through floor: " + top);
			Assert.False(point.isAir());
			Assert.Same(floors[1], point.getContactFloor());
			Assert.Equal(1100, point.getPosition().y, 0);

			// IsFall lets it drop through the pass-through floor to the solid one at 1000.
			point.IsFall = true;
			GameFixture.Frames(30);
			Assert.False(point.isAir());
			Assert.Same(floors[0], point.getContactFloor());
			Assert.Equal(1000, point.getPosition().y, 0);
		} finally {
			Object.Destroy(go);
			deleteFloors_(floors);
			// Unity's Destroy takes effect at the end of the frame, so one frame runs before the
			// next test.
			GameFixture.Frames(1);
		}
	}

	[Fact]
	public void FloorsAndTilesSavedThenLoadedGiveTheSameValues()
	{
		var map = MapMgr.instance;
		try {
			var floors = map.FloorMgr.getFloorList().ToList();
			var tiles = map.TileMgr.getTileList().ToList();
			// At least one pass-through floor exists, so the flag is checked with a true value as
			// well as false ones.
			Assert.Contains(floors, f => f.isThrough());
			// A corner that only turns keeps its rotate tuning.
			tiles[0].WindInfo[0].RotateRate = 0.5f;
			tiles[0].WindInfo[0].RotateRestore = 0.2f;
			var fdata = new BinaryData();
			map.FloorMgr.saveData(ref fdata);
			var tdata = new BinaryData();
			map.TileMgr.saveData(ref tdata);

			// Loading replaces the floors and tiles with new objects, as the NotSame checks below
			// require.
			map.FloorMgr.loadData(fdata);
			map.TileMgr.loadData(tdata);

			var floors2 = map.FloorMgr.getFloorList();
			Assert.Equal(floors.Count, floors2.Count);
			for (int i = 0; i < floors.Count; i++) {
				Assert.NotSame(floors[i], floors2[i]);
				// Direction and length are each kept to 1/10000, so an end moves by up to size/10000,
				// and the next floor's start snaps onto it.
				Assert.True((floors[i].getPosition() - floors2[i].getPosition()).magnitude < 0.1f);
				Assert.True((floors[i].getScaledVector() - floors2[i].getScaledVector()).magnitude < 0.1f);
				Assert.Equal(floors[i].getFriction(), floors2[i].getFriction(), 3);
				Assert.Equal(floors[i].isThrough(), floors2[i].isThrough());
			}
			var tiles2 = map.TileMgr.getTileList();
			Assert.Equal(tiles.Count, tiles2.Count);
			for (int i = 0; i < tiles.Count; i++) {
				Tile a = tiles[i], b = tiles2[i];
				Assert.NotSame(a, b);
				Assert.Equal(a.getIndex(), b.getIndex());
				Assert.Equal(a.Position.x, b.Position.x, 3);
				Assert.Equal(a.Position.y, b.Position.y, 3);
				Assert.Equal(a.getLayer(), b.getLayer());
				Assert.Equal(a.DrawAngle, b.DrawAngle, 3);
				// The Vector2 cast compares only x and y of DrawScale, and the comparison is
				// exact.
				Assert.Equal((Vector2)a.DrawScale, (Vector2)b.DrawScale);
				Assert.Equal(a.ScrollAmount, b.ScrollAmount);
				Assert.Equal(a.IsApplyLocalWind, b.IsApplyLocalWind);
				Assert.Equal(a.IsApplyGlobalWind, b.IsApplyGlobalWind);
				for (int c = 0; c < 4; c++) {
					Assert.Equal(a.WindInfo[c].OffsetRate, b.WindInfo[c].OffsetRate, 3);
					Assert.Equal(a.WindInfo[c].OffsetFriction, b.WindInfo[c].OffsetFriction, 3);
					Assert.Equal(a.WindInfo[c].RotateRate, b.WindInfo[c].RotateRate, 3);
					Assert.Equal(a.WindInfo[c].RotateRestore, b.WindInfo[c].RotateRestore, 3);
				}
			}
			// At least one local-wind tile has a nonzero offset rate, so the wind settings
			// compared above are not all zero.
			Assert.Contains(tiles2, t => t.IsApplyLocalWind && t.WindInfo[0].OffsetRate > 0);
		} finally {
			// The map itself was replaced by loadData and has tuning changed, so it is reloaded
			// from file. Two frames let it settle.
			map.loadData(cMap);
			GameFixture.Frames(2);
		}
	}

	[Fact]
	public void MotionDataReadsKeysStepsAndPartOffsetsAsWritten()
	{
		var motion = new MelbeFen.Doll.Motion.MotionData();
		motion.load("data/Doll/TestEnemy/motion/Zutuki");
		Assert.Equal("Zutuki", motion.getName());
		// Zutuki.motbase: 24 keys, key k at step 4k; .motpart: 4 parts, scales stored as percent.
		Assert.Equal(24, motion.getKeyLength());
		Assert.Equal(0, motion.getStep(0));
		// With key k at step 4k, key 21 is at step 84 and key 23 at step 92.
		Assert.Equal(84, motion.getStep(21));
		Assert.Equal(92, motion.getStep(23));
		Assert.Equal(4, motion.getPartsNum());
		Assert.Equal(new Vector2(0, -24), motion.getOffset(0, 0));
		Assert.Equal(new Vector2(-50, -10), motion.getOffset(2, 3));
		Assert.Equal(-40, motion.getOffset(2, 2).x);
		Assert.Equal(2, motion.getOrder(2, 3));
		Assert.Equal(Vector2.one, motion.getScaleRB(2, 3));
	}

	[Fact]
	public void AnimTextureWrapsFrameIndexAndPivotIsCenterOverFrameSize()
	{
		// MagicLine.spr: 4 frames side by side in a 384x54 image.
		var tex = new AnimTexture("data/Doll/Nem/image/MagicLine.spr", 4, new Vector2(24, 27));
		// 384 / 4 frames = 96 pixels per frame, with the full height of 54.
		Assert.Equal(96, tex.getImage(1).width);
		Assert.Equal(54, tex.getImage(1).height);
		Assert.NotSame(tex.getImage(0), tex.getImage(1));
		// Frame indices wrap modulo 4: 5 gives frame 1, -1 gives frame 3, and 2.7 is truncated to
		// 2.
		Assert.Same(tex.getImage(1), tex.getImage(5));
		Assert.Same(tex.getImage(3), tex.getImage(-1));
		Assert.Same(tex.getImage(2), tex.getImage(2.7f));
		// The pivot (24, 27) divided by the frame size (96, 54) gives (0.25, 0.5).
		Assert.Equal(new Vector2(0.25f, 0.5f), tex.getPivot());
	}

	[Fact]
	public void KeyboardGoesPushPressReleaseNoneAndAliasesReadZXC()
	{
		var kb = new Keyboard();
		// Each step advances one game frame and then samples the keys, so a key change shows only
		// after a step.
		System.Action step = () => { GameFixture.Frames(1); kb.update(); };
		System.Func<string> state = () =>
			kb.isTrig(Keyboard.Key.Jump) ? "PUSH" : kb.isOn(Keyboard.Key.Jump) ? "PRESS" :
			kb.isRelease(Keyboard.Key.Jump) ? "RELEASE" : "NONE";
		Assert.Equal("NONE", state());
		Input.SetKey(KeyCode.Z, true);
		step(); Assert.Equal("PUSH", state());
		step(); Assert.Equal("PRESS", state());
		Input.SetKey(KeyCode.Z, false);
		step(); Assert.Equal("RELEASE", state());
		step(); Assert.Equal("NONE", state());
		// Pressed and then released across a single update, Z reads as RELEASE after the next
		// step.
		Input.SetKey(KeyCode.Z, true);
		step();
		Input.SetKey(KeyCode.Z, false);
		step(); Assert.Equal("RELEASE", state());
		Input.SetKey(KeyCode.Z, true);
		step(); Assert.Equal("PUSH", state());
		Input.SetKey(KeyCode.Z, false);
		// Z was released after the last step, but kb still reports it on, because states change
		// only in update.
		Assert.True(kb.isOn(Keyboard.Key.Z));
		Assert.False(kb.isOn(Keyboard.Key.X));

		Input.SetKey(KeyCode.X, true);
		Input.SetKey(KeyCode.C, true);
		step();
		// X and C read as Attack and Dash. Jump reads Z, which was released in the step just
		// taken.
		Assert.True(kb.isTrig(Keyboard.Key.Attack));
		Assert.True(kb.isTrig(Keyboard.Key.Dash));
		Assert.True(kb.isRelease(Keyboard.Key.Jump));
		Input.SetKey(KeyCode.X, false);
		Input.SetKey(KeyCode.C, false);
		GameFixture.Frames(90);
	}

	[Fact]
	public void ParticleEmitStartsExactlyNPooledElementsThatStopAfterTheirLife()
	{
		System.Func<ParticleElement[]> active = () =>
			GameFixture.Live<ParticleElement>().Where(p => p.gameObject.activeSelf).ToArray();
		var before = active();
		var args = new CreateArgs {
			ImageIndex = ParticleSystem.Type_Circle,
			Position = new MelbeFen.Math.MinMaxVector3(new Vector3(5000, 3000, 0)),
			Life = new MelbeFen.Math.MinMaxFloat(3),
		};
		ParticleMgr.Emit(args, 5);
		var emitted = active().Except(before).ToArray();
		Assert.Equal(5, emitted.Length);
		// With a life of 3, the particles are still active after 3 frames and stopped by 5.
		GameFixture.Frames(3);
		Assert.All(emitted, p => Assert.True(p.gameObject.activeSelf));
		GameFixture.Frames(2);
		Assert.All(emitted, p => Assert.False(p.gameObject.activeSelf));

		// One that hits the ground is drawn where its point body falls and lands.
		before = active();
		args.HitGround = true;
		args.Position = new MelbeFen.Math.MinMaxVector3(new Vector3(100, 80, 0));
		args.Life = new MelbeFen.Math.MinMaxFloat(60);
		ParticleMgr.Emit(args, 1);
		var faller = active().Except(before).Single();
		GameFixture.Frames(40);
		Assert.Equal(100f, faller.Position.x, 0);
		// x is unchanged at 100. y has fallen from 80 to the ground near -20 at that x in the test
		// map.
		Assert.InRange(faller.Position.y, -20f, -19f);
		GameFixture.Frames(30);
	}

	[Fact]
	public void FaderReachesExactlyOneAndClampsAtZero()
	{
		// A fresh scene, so no scene reset (Nem beaten) drives the fader meanwhile.
		mGame.Restart();
		var fader = Fader.instance;
		try {
			// Ten frames of +0.1 sum to slightly off 1.0 in float, so the exact check below needs
			// the fader to clamp at AlphaMax.
			fader.Alpha = 0; fader.AlphaMax = 1; fader.AlphaDiff = 0.1f;
			GameFixture.Frames(10);
			// "R" prints the full float value, so an off-by-one-ulp failure can be seen in the
			// message.
			Assert.True(fader.Alpha == 1.0f, "alpha " + fader.Alpha.ToString("R"));
			Assert.Equal(1.0f, fader.GetComponent<SpriteRenderer>().color.a);
			GameFixture.Frames(2);
			Assert.True(fader.Alpha == 1.0f, "stays " + fader.Alpha.ToString("R"));
			fader.AlphaDiff = -0.3f;
			// 1 - 0.3 × 4 = -0.2, which must come out as exactly 0.
			GameFixture.Frames(4);
			Assert.True(fader.Alpha == 0.0f, "clamped " + fader.Alpha.ToString("R"));
		} finally {
			// Restores the fader to transparent and fading out, so later tests start without it.
			fader.Alpha = 0; fader.AlphaDiff = -0.1f;
			GameFixture.Frames(1);
		}
	}

	static WindMgr.WindInfo rightWind_(Vector2 pos)
	{
		// A directional circle wind of size 256, centred on pos, blowing along (1, 0.5) at power
		// 1.
		return new WindMgr.WindInfo {
			Type = WindMgr.WindInfo.TypeId.cDirectionalCircle, Pos = pos,
			Size = Vector2.one * 256, Direction = new Vector2(1, 0.5f), Power = 1,
		};
	}

	[Fact]
	public void DirectionalWindGivesItsVectorWhereItBlowsAndNoneFarAway()
	{
		var wind = MapMgr.instance.WindMgr;
		// The field is drawn before the camera moves in a frame: no shake between draw and read.
		CameraSetting.setQuake(0, 0);
		GameFixture.Frames(1);
		Vector3 cam = RootSystem.Camera.transform.position;
		var at = new Vector3(cam.x + 200, cam.y + 100, 0);
		wind.addWind(rightWind_(at));
		GameFixture.Frames(1);
		Vector2 v = wind.getWindVector(at);
		// Nearest-texel sampling may pick a texel diagonal to the circle's centre (alpha 0.91,
		// which the blend applies twice): 0.84 at worst.
		Assert.InRange(v.x, 0.8f, 1.15f);
		Assert.InRange(v.y, -0.15f, 0.15f);
		// 600 left of and 300 below the wind's centre, well outside its 256 size.
		Vector2 far = wind.getWindVector(new Vector3(cam.x - 400, cam.y - 200, 0));
		Assert.InRange(far.magnitude, 0.0f, 0.01f);
		// Winds last one update: the next frame is calm there.
		GameFixture.Frames(1);
		Assert.InRange(wind.getWindVector(at).magnitude, 0.0f, 0.01f);

		// A circle wind blows away from its centre, as strong on a diagonal as on an axis.
		wind.addWind(new WindMgr.WindInfo { Type = WindMgr.WindInfo.TypeId.cCircle, Pos = at, Size = Vector2.one * 256 });
		GameFixture.Frames(1);
		// The diagonal point (45, 45) is about 63.6 from the centre and the axis point is 64 from
		// it, so both should get nearly equal strength.
		Vector2 axis = wind.getWindVector(at + new Vector3(64, 0)), diagonal = wind.getWindVector(at + new Vector3(45, 45));
		Assert.Equal(45f, MelbeFen.Math.point_direction(Vector2.zero, diagonal), 1);
		Assert.InRange(axis.magnitude, 0.3f, 0.5f);
		Assert.Equal(axis.magnitude, diagonal.magnitude, 1);
	}

	[Fact]
	public void LocalWindOverTheLeafTileSwaysItsCorners()
	{
		var leaf = MapMgr.instance.TileMgr.getTileList().Single(t => t.IsApplyLocalWind);
		// The one tile with local wind sits at (300, 60); the winds below are centred there.
		Assert.Equal(new Vector2(300, 60), (Vector2)leaf.Position);
		var material = leaf.GetComponent<MeshRenderer>().material;
		GameFixture.Frames(1);
		// Each component of _VtxOffsetX is one corner's horizontal offset, and all four must move
		// after ten frames of wind.
		Vector4 before = material.GetVector("_VtxOffsetX");
		for (int i = 0; i < 10; i++) {
			MapMgr.instance.WindMgr.addWind(rightWind_(new Vector2(300, 60)));
			GameFixture.Frames(1);
		}
		Vector4 after = material.GetVector("_VtxOffsetX");
		var moved = new[] { after.x - before.x, after.y - before.y, after.z - before.z, after.w - before.w };
		Assert.All(moved, d => Assert.True(d > 0.01f, "corner moved by " + d));
		GameFixture.Frames(120);
	}

	[Fact]
	public void AChildTileTurnsWithItsParentAndByItsOwnWindOnceAndAParentLoopIsRefused()
	{
		var tiles = MapMgr.instance.TileMgr.getTileList();
		var leaf = tiles.Single(t => t.IsApplyLocalWind);
		var rock = tiles.Single(t => t.Position.x == 900);
		try {
			float rel = leaf.DrawAngle - rock.DrawAngle;
			leaf.Parent = rock;
			// This would close a loop, since leaf already hangs from rock, so the assignment is
			// refused and rock keeps no parent.
			rock.Parent = leaf;
			Assert.Null(rock.Parent);
			rock.DrawAngle = 10;
			// One corner that does not turn leaves the others' turns uncancelled.
			leaf.WindInfo[0].RotateRate = 0;
			for (int i = 0; i < 10; i++) {
				MapMgr.instance.WindMgr.addWind(rightWind_(new Vector2(300, 60)));
				GameFixture.Frames(1);
			}
			// Adds the largest positive corner turn to the most negative one, each counted from 0.
			// For example, corners of 0, 2, 3, 2 give 3 + 0 = 3.
			float turn = leaf.WindInfo.Max(w => Mathf.Max(0, w.Rotate)) + leaf.WindInfo.Min(w => Mathf.Min(0, w.Rotate));
			Assert.True(Mathf.Abs(turn) > 1f, "wind turn " + turn);
			// The leaf keeps its former angle relative to rock after rock turns to 10.
			Assert.Equal(10 + rel, leaf.DrawAngle, 3);
			// The transform adds the wind turn once on top of DrawAngle. The Quaternion ==
			// comparison allows a small tolerance.
			Assert.True(Quaternion.AngleAxis(leaf.DrawAngle + turn, Vector3.forward) == leaf.transform.rotation);
		} finally {
			MapMgr.instance.loadData(cMap);
			GameFixture.Frames(2);
		}
	}

	[Fact]
	public void MathRulesDirectionLengthdirCrossPointAndRanges()
	{
		var from = new Vector2(3, 4);
		foreach (var to in new[] { new Vector2(-5, 10), new Vector2(3, -7), new Vector2(20, 4) }) {
			float deg = MelbeFen.Math.point_direction(from, to), len = (to - from).magnitude;
			// lengthdir_x and lengthdir_y undo point_direction: the angle and distance from `from`
			// lead back to `to`.
			Assert.Equal(to.x, from.x + MelbeFen.Math.lengthdir_x(len, deg), 3);
			Assert.Equal(to.y, from.y + MelbeFen.Math.lengthdir_y(len, deg), 3);
		}
		Assert.Equal(90, MelbeFen.Math.point_direction(Vector2.zero, Vector2.up), 3);
		// Here the result is 180 minus the angle: 180 - (-10) = 190.
		Assert.Equal(190, MelbeFen.Math.reverseAngle(-10), 3);

		var hit = Vector3.zero;
		Assert.True(MelbeFen.Math.getCrossPoint(ref hit, new Vector3(0, 0), new Vector3(10, 10), new Vector3(0, 10), new Vector3(10, 0)));
		Assert.Equal(new Vector3(5, 5), hit);
		// The segments' lines would cross at (5, 5), but the first segment stops at (4, 4).
		Assert.False(MelbeFen.Math.getCrossPoint(ref hit, new Vector3(0, 0), new Vector3(4, 4), new Vector3(0, 10), new Vector3(10, 0)));
		Assert.False(MelbeFen.Math.getCrossPoint(ref hit, new Vector3(0, 0), new Vector3(10, 0), new Vector3(0, 1), new Vector3(10, 1)));
		// After the failed calls, hit still holds (5, 5) from the first call.
		Assert.Equal(new Vector3(5, 5), hit);

		var f = new MelbeFen.Math.MinMaxFloat(2, 4);
		// 2 + (4 - 2) × 0.5 = 3.
		Assert.Equal(3, f.getValue(0.5f), 4);
		var v = new MelbeFen.Math.MinMaxVector3(new Vector3(1, 2, 3), new Vector3(2, 4, 6));
		var c = new MelbeFen.Math.MinMaxColor(Color.black, Color.white);
		for (int i = 0; i < 50; i++) {
			Assert.InRange(f.getValue(), 2, 4);
			// getValueKeepScale uses one random factor for all components, so y and z stay 2 and 3
			// times x.
			Vector3 k = v.getValueKeepScale();
			Assert.InRange(k.x, 1, 2);
			Assert.Equal(k.x * 2, k.y, 3);
			Assert.Equal(k.x * 3, k.z, 3);
			// getValue draws each component on its own, so only the range is checked.
			Vector3 r = v.getValue();
			Assert.InRange(r.z, 3, 6);
		}
		Assert.Equal(7, new MelbeFen.Math.MinMaxFloat(7).getValue(), 4);
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), c.getValue(0.5f));
	}

	[Fact]
	public void CameraFollowsPlayerWithinScrollLimitsAndQuakeStops()
	{
		// A fresh scene, before the enemies reach Nem and shake the camera themselves.
		mGame.Restart();
		Vector2 keep_min = CameraSetting.ScrollMin, keep_max = CameraSetting.ScrollMax;
		var camera = RootSystem.Camera.transform;
		try {
			CameraSetting.ScrollMin = new Vector2(-100000, -100000);
			CameraSetting.ScrollMax = new Vector2(100000, 100000);
			Vector3 p = RootSystem.getPlayerObject().transform.position;
			GameFixture.Frames(1);
			// With limits far away, the camera target is the player's x and y.
			Assert.Equal((Vector2)p, (Vector2)CameraSetting.GetPosition());

			CameraSetting.ScrollMin = new Vector2(p.x + 50, p.y - 200);
			CameraSetting.ScrollMax = new Vector2(p.x + 100, p.y - 150);
			// The player is read again, as it may have moved during the frame just run.
			p = RootSystem.getPlayerObject().transform.position;
			GameFixture.Frames(1);
			// x is clamped up to the minimum p.x + 50. y is clamped down to the maximum p.y - 150.
			Assert.Equal(new Vector2(p.x + 50, p.y - 150), (Vector2)CameraSetting.GetPosition());

			CameraSetting.setQuake(8, 0.1f);
			GameFixture.Frames(1);
			// GetPosition is the unshaken target, so the difference from the camera's position is
			// the shake itself.
			Vector2 shake = camera.position - CameraSetting.GetPosition();
			Assert.NotEqual(Vector2.zero, shake);
			// The shake is nonzero, stays within 1.5 times the quake size of 8, and has stopped
			// after six more frames.
			Assert.InRange(shake.magnitude, 0, 8 * 1.5f);
			GameFixture.Frames(6);
			Assert.Equal((Vector2)CameraSetting.GetPosition(), (Vector2)camera.position);
		} finally {
			CameraSetting.ScrollMin = keep_min;
			CameraSetting.ScrollMax = keep_max;
			GameFixture.Frames(1);
		}
	}
}
