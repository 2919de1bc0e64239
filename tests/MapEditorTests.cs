// The map editor as a user drives it in the game scene: Home opens it, the mouse selects, drags
// and places, keys delete, switch mode, save and load, and InformationWindow's fields take typing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MelbeFen;
using MelbeFen.Map;
using MelbeFen.Map.Tool;
using UnityEngine;
using Xunit;

/// <summary>
/// Shares the single running game scene with GameTests. Tests in one collection never run at once,
/// and the assembly turns off parallel runs, so editor clicks and game frames never interleave.
/// </summary>
[Collection("Game")]
public class MapEditorTests : IDisposable
{
	/// <summary>
	/// Dispose loads this map back after every test, and the save test expects the saved .mapdata
	/// file to match it byte for byte.
	/// </summary>
	const string cMap = "data/Map/PlayerTestField/Mofa.mapdata";
	readonly GameFixture mGame;

	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts from a restarted scene with
	/// the editor just opened by Home. The extra frame lets the editor run once before the test
	/// reads GUI.Drawn or clicks.
	/// </summary>
	public MapEditorTests(GameFixture game)
	{
		mGame = game;
		mGame.Restart();
		GameFixture.Press(KeyCode.Home);
		GameFixture.Frames(1);
	}

	/// <summary>
	/// Undoes what a test may leave behind, even one that failed partway: modifier keys still down,
	/// the editor still open, the mouse elsewhere, and edited floors and tiles (reloading cMap
	/// restores them).
	/// </summary>
	public void Dispose()
	{
		Input.SetKey(KeyCode.LeftShift, false);
		Input.SetKey(KeyCode.LeftControl, false);
		if (MapMgr.instance.Editor != null) GameFixture.Press(KeyCode.Escape);
		Input.mousePosition = Vector3.zero;
		MapMgr.instance.loadData(cMap);
		GameFixture.Frames(1);
	}

	static MapEditor Editor => MapMgr.instance.Editor;
	static List<Tile> Tiles => MapMgr.instance.TileMgr.getTileList();
	static List<Floor> Floors => MapMgr.instance.FloorMgr.getFloorList();
	/// <summary>
	/// Single fails the test if the map has no through floor or more than one.
	/// </summary>
	static Floor Platform => Floors.Single(f => f.isThrough());
	/// <summary>
	/// The floor's far end: its root position plus its scaled vector.
	/// </summary>
	static Vector2 Tip(Floor f) => f.getPosition() + f.getScaledVector();
	/// <summary>
	/// The centre of the tile's corners, so a click there lands inside the tile whatever its size.
	/// </summary>
	static Vector2 Middle(Tile t) => (t.getTL() + t.getBR()) / 2;
	/// <summary>
	/// Exact float match, which works for positions loaded as whole units such as -300,-52.
	/// </summary>
	static Tile TileAt(float x, float y) => Tiles.Single(t => t.Position.x == x && t.Position.y == y);

	/// <summary>
	/// Compares only x and y, to two decimal places, so z is ignored.
	/// </summary>
	static void Near(Vector2 expected, Vector3 actual)
	{
		Assert.Equal(expected.x, actual.x, 2);
		Assert.Equal(expected.y, actual.y, 2);
	}

	/// <summary>
	/// Input.mousePosition is in screen pixels, so world points go through the camera. Clicks
	/// therefore still hit the same map spot wherever the camera is.
	/// </summary>
	static void MouseTo(Vector2 world)
	{
		Input.mousePosition = RootSystem.Camera.WorldToScreenPoint(world);
	}

	/// <summary>Press and release a button over a world point, a frame each.</summary>
	static void Click(Vector2 world, int button = 0)
	{
		// Button 0 is left and 1 is right; the release gets its own frame.
		MouseTo(world);
		Input.SetMouseButton(button, true);
		GameFixture.Frames(1);
		Input.SetMouseButton(button, false);
		GameFixture.Frames(1);
	}

	/// <summary>Press at from, move to to in four steps, release there.</summary>
	static void Drag(Vector2 from, Vector2 to, int button)
	{
		MouseTo(from);
		Input.SetMouseButton(button, true);
		GameFixture.Frames(1);
		// Steps at a quarter, half, three quarters and all of the way, so the release happens
		// exactly at `to`.
		for (int i = 1; i <= 4; i++)
		{
			MouseTo(Vector2.Lerp(from, to, i / 4f));
			GameFixture.Frames(1);
		}
		Input.SetMouseButton(button, false);
		GameFixture.Frames(1);
	}

	static void ShiftClick(Vector2 world)
	{
		Input.SetKey(KeyCode.LeftShift, true);
		Click(world);
		Input.SetKey(KeyCode.LeftShift, false);
	}

	/// <summary>Active selection outlines (PrimitiveRect line renderers) and their first corner.</summary>
	static List<Vector3> Outlines()
	{
		// Only active outlines count, so one hidden after a deselect drops out of the list.
		return GameFixture.Live<LineRenderer>().Where(l => l.gameObject.activeSelf && l.gameObject.name == "PrimitiveRect")
			.Select(l => l.GetPosition(0)).ToList();
	}

	[Fact]
	public void HomeOpensEditorTabSwitchesModeEscapeClosesAndHomeReopens()
	{
		MapEditor first = Editor;
		Assert.NotNull(first);
		Assert.Same(first, MapEditor.instance);
		Assert.Contains("Window: 詳細情報", GUI.Drawn);
		Assert.Contains("Label: 位置", GUI.Drawn);
		Assert.True(DebugDraw.IsDraw);

		// Tab toggles between tile and floor mode: cTile, then cFloor, then cTile again.
		GameFixture.Press(KeyCode.Tab);
		Assert.Equal(MapEditor.EditMode.cFloor, Editor.CurrentEditMode);
		Assert.Contains("Label: 座標（始点）", GUI.Drawn);
		// Press already releases the key, and this up frame makes the second Tab a new push rather
		// than a held key.
		GameFixture.Frames(1);
		GameFixture.Press(KeyCode.Tab);
		Assert.Equal(MapEditor.EditMode.cTile, Editor.CurrentEditMode);

		GameFixture.Press(KeyCode.Escape);
		// Uses == rather than Assert.Null, because a destroyed Unity object equals null only
		// through Unity's == operator.
		Assert.True(Editor == null);
		Assert.Null(MapEditor.instance);
		GameFixture.Frames(1);
		Assert.DoesNotContain("Window: 詳細情報", GUI.Drawn);
		Assert.False(DebugDraw.IsDraw);

		GameFixture.Press(KeyCode.Home);
		GameFixture.Frames(1);
		Assert.True(Editor != null && Editor != first);
		Assert.Contains("Window: 詳細情報", GUI.Drawn);
	}

	[Fact]
	public void RightClickPlacesCurrentTileAndLeftClickSelectsTopmostTile()
	{
		Tile grass = TileAt(-300, -52), leaf = Tiles.Single(t => t.getTexture().getPath().EndsWith("Leaf.spr"));
		int count = Tiles.Count;

		// The current tile is the sprite list's first (Grass); a new tile of one layer is on top.
		Click(new Vector2(-300, -52), 1);
		Assert.Equal(count + 1, Tiles.Count);
		Tile placed = Tiles.Last();
		Near(new Vector2(-300, -52), placed.Position);
		Assert.EndsWith("Grass.spr", placed.getTexture().getPath());
		// The new Grass tile overlaps the old one on the same layer, and the newer tile wins.
		Click(Middle(grass));
		Assert.Equal(new[] { placed }, Editor.getSelectedTile());
		GameFixture.Frames(1);
		Assert.Equal(new[] { (Vector3)placed.getTL() }, Outlines().Select(v => new Vector3(v.x, v.y)));

		// A higher layer beats a newer tile.
		Click(leaf.Position, 1);
		Click(Middle(leaf));
		Assert.Equal(new[] { leaf }, Editor.getSelectedTile());

		// A click on empty ground clears the selection and its outline.
		Click(new Vector2(100, 250));
		Assert.Empty(Editor.getSelectedTile());
		GameFixture.Frames(1);
		Assert.Empty(Outlines());
	}

	[Fact]
	public void ShiftClickAddsTileAndLeftDragMovesTheSelection()
	{
		Tile a = TileAt(-300, -52), b = TileAt(500, -52), leaf = Tiles.Single(t => t.getTexture().getPath().EndsWith("Leaf.spr"));
		Vector3 leafPos = leaf.Position;

		Click(Middle(a));
		Click(Middle(b));
		Assert.Equal(new[] { b }, Editor.getSelectedTile());
		ShiftClick(Middle(a));
		Assert.Equal(new[] { b, a }, Editor.getSelectedTile());

		// With Shift down, the press on a keeps b selected, and both tiles move by (40,20): a from
		// -300,-52 to -260,-32, and b from 500,-52 to 540,-32. The unselected leaf stays put.
		Input.SetKey(KeyCode.LeftShift, true);
		Drag(Middle(a), Middle(a) + new Vector2(40, 20), 0);
		Input.SetKey(KeyCode.LeftShift, false);
		Near(new Vector2(-260, -32), a.Position);
		Near(new Vector2(540, -32), b.Position);
		Assert.Equal(leafPos, leaf.Position);
	}

	[Fact]
	public void FloorModeClickSelectsNearestEndShiftAddsAndDragMovesOnlyThatEnd()
	{
		GameFixture.Press(KeyCode.Tab);
		Floor floor = Platform;
		Vector2 root = floor.getPosition(), tip = Tip(floor);

		// Five units right and three up from the tip is still close enough to pick that end.
		Click(tip + new Vector2(5, 3));
		var sel = Editor.getSelectedFloor();
		Assert.Single(sel);
		Assert.Same(floor, sel[0].mFloor);
		Assert.Equal(MapEditor.FloorInfo.Point.Tip, sel[0].mPoint);
		ShiftClick(root + new Vector2(-4, -4));
		Assert.Equal(new[] { MapEditor.FloorInfo.Point.Tip, MapEditor.FloorInfo.Point.Root }, Editor.getSelectedFloor().Select(i => i.mPoint).ToArray());
		Assert.Equal(new[] { floor }, Editor.getSelectedFloorObject());

		// Farther than a few units from every end: nothing.
		Click(tip + new Vector2(0, 30));
		Assert.Empty(Editor.getSelectedFloor());

		// Selects the tip alone first, so the drag moves only that end and the root stays.
		Click(tip);
		Drag(tip, tip + new Vector2(20, 40), 0);
		Near(root, floor.getPosition());
		Near(tip + new Vector2(20, 40), Tip(floor));

		// Moving the root keeps the tip where it is.
		Click(root);
		Drag(root, root + new Vector2(-20, 20), 0);
		Near(root + new Vector2(-20, 20), floor.getPosition());
		Near(tip + new Vector2(20, 40), Tip(floor));
	}

	[Fact]
	public void FloorModeRightDragMakesFloorFromPressToReleaseAndAClickMakesNone()
	{
		GameFixture.Press(KeyCode.Tab);
		int count = Floors.Count;

		// A right press and release without movement makes no floor; only a drag does.
		Click(new Vector2(100, 250), 1);
		Assert.Equal(count, Floors.Count);

		Drag(new Vector2(100, 250), new Vector2(260, 300), 1);
		Assert.Equal(count + 1, Floors.Count);
		Floor made = Floors.Last();
		Near(new Vector2(100, 250), made.getPosition());
		Near(new Vector2(260, 300), Tip(made));
		Assert.False(made.isThrough());
	}

	[Fact]
	public void DeleteRemovesSelectedTileAndFloor()
	{
		Tile grass = TileAt(500, -52);
		Floor floor = Platform;
		int tiles = Tiles.Count, floors = Floors.Count;

		// The tile selection survives the switch to floor mode, so Delete removes the tile and the
		// floor, whose two ends are both selected.
		Click(Middle(grass));
		GameFixture.Press(KeyCode.Tab);
		ShiftClick(floor.getPosition());
		ShiftClick(Tip(floor));
		GameFixture.Press(KeyCode.Delete);
		GameFixture.Frames(1);

		Assert.Equal(tiles - 1, Tiles.Count);
		Assert.Equal(floors - 1, Floors.Count);
		// Unity's == again: both objects are destroyed.
		Assert.True(grass == null && floor == null);
		Assert.Empty(Editor.getSelectedTile());
		Assert.Empty(Editor.getSelectedFloor());
	}

	/// <summary>
	/// Clicks the first text field after a label (GUI rects are y down), types over its text and
	/// presses Return.
	/// </summary>
	static void TypeInto(string label, string text)
	{
		// GUI.Drawn and GUI.DrawnRects run in parallel, so an index into one picks the rect in the
		// other. The search starts at the label, so it finds the field drawn after it. If the
		// label is missing, IndexOf gives -1 and FindIndex throws.
		int field = GUI.Drawn.FindIndex(GUI.Drawn.IndexOf("Label: " + label), s => s.StartsWith("TextField:"));
		Rect r = GUI.DrawnRects[field];
		// GUI rects count y down from the top, and mousePosition counts y up, so y is flipped with
		// Screen.height.
		Input.mousePosition = new Vector3(r.center.x, Screen.height - r.center.y);
		Input.SetMouseButton(0, true);
		GameFixture.Frames(1);
		Input.SetMouseButton(0, false);
		// Eight backspaces clear up to eight old characters before the new text.
		Input.TypeText("\b\b\b\b\b\b\b\b" + text);
		GameFixture.Frames(1);
		// Return commits the typed value to the tile.
		GameFixture.Press(KeyCode.Return);
	}

	[Fact]
	public void TypingIntoInformationWindowFieldsChangesSelectedTile()
	{
		Tile grass = TileAt(500, -52);
		Click(Middle(grass));
		Assert.Contains("TextField: 500", GUI.Drawn);

		// Clicks on the window leave the selection alone, down to its lower fields.
		TypeInto("位置", "520");
		Near(new Vector2(520, -52), grass.Position);
		TypeInto("スクロール", "0.5");
		Assert.Equal(0.5f, grass.ScrollAmount.x);
		Assert.Equal(new[] { grass }, Editor.getSelectedTile());
	}

	/// <summary>Floors and tiles as the map holds them, rounded to whole units.</summary>
	static string MapState()
	{
		var lines = Floors.Select(f => string.Format("floor {0:F0},{1:F0} {2:F0},{3:F0} {4}",
			f.getPosition().x, f.getPosition().y, Tip(f).x, Tip(f).y, f.isThrough()));
		lines = lines.Concat(Tiles.Select(t => string.Format("tile {0} {1}x{2} {3:F0},{4:F0} {5}",
			Path.GetFileName(t.getTexture().getPath()), t.getTexture().getImage().width, t.getTexture().getImage().height,
			t.Position.x, t.Position.y, t.getLayer())));
		// The sprite centres are formatted with InvariantCulture, so 12.5 is written as "12.5"
		// even under de-DE and the saved and loaded states compare as equal strings.
		lines = lines.Concat(MapMgr.instance.TileMgr.getTileSpriteInfo().Select(s => string.Format(CultureInfo.InvariantCulture, "sprite {0} {1} {2},{3}",
			Path.GetFileName(s.getPath()), s.getNum(), s.getTexture().Center.x, s.getTexture().Center.y)));
		return string.Join("\n", lines);
	}

	[Fact]
	public void SaveWritesFourFilesAndLoadBringsBackTheSameFloorsAndTiles()
	{
		// An absolute path under data/Map/, as the real dialog gives.
		string dir = Path.GetFullPath("data/Map/EditorTest" + Guid.NewGuid().ToString("N"));
		string path = Path.Combine(dir, "Saved.mapdata");
		var oldLoad = RootSystem.OpenLoadFileDialog;
		var oldSave = RootSystem.OpenSaveFileDialog;
		var oldCulture = CultureInfo.CurrentCulture;
		Directory.CreateDirectory(dir);
		try
		{
			// Where the decimal mark is a comma, over an older, longer sprite list.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			// Nine stale lines. The later line-count check shows that saving replaces this file
			// instead of adding to it.
			File.WriteAllText(Path.ChangeExtension(path, "sprlist"), string.Concat(Enumerable.Repeat("1,0,0,image/Old.spr\n", 9)));
			// Insert adds an image from elsewhere to the sprite list and makes it current.
			RootSystem.OpenLoadFileDialog = filter => new List<string> { "data/Doll/Nem/image/Head.spr" };
			GameFixture.Press(KeyCode.Insert);
			Click(new Vector2(100, 150), 1);
			Assert.EndsWith("Head.spr", Tiles.Last().getTexture().getPath());
			// A fractional centre, so the round trip must keep the decimals.
			MapMgr.instance.TileMgr.getTileSpriteInfo().Last().getTexture().Center = new Vector2(12.5f, 3.25f);
			GameFixture.Press(KeyCode.Tab);
			Drag(new Vector2(100, 250), new Vector2(260, 300), 1);
			string saved = MapState();

			RootSystem.OpenSaveFileDialog = filter => new List<string> { path };
			GameFixture.Press(KeyCode.F2);
			foreach (string ext in new[] { "floor", "tile", "sprlist" })
				Assert.True(File.Exists(Path.ChangeExtension(path, ext)), ext);
			// The .mapdata written has the same bytes as cMap.
			Assert.Equal(File.ReadAllBytes(cMap), File.ReadAllBytes(path));
			Assert.Equal(MapMgr.instance.TileMgr.getTileSpriteInfo().Count, File.ReadAllLines(Path.ChangeExtension(path, "sprlist")).Length);

			// Loading cMap first makes sure the later equality comes from the load and not from
			// state left over.
			MapMgr.instance.loadData(cMap);
			GameFixture.Frames(1);
			Assert.NotEqual(saved, MapState());

			RootSystem.OpenLoadFileDialog = filter => new List<string> { path };
			// Ctrl+L loads through the replaced dialog.
			Input.SetKey(KeyCode.LeftControl, true);
			GameFixture.Press(KeyCode.L);
			Input.SetKey(KeyCode.LeftControl, false);
			GameFixture.Frames(1);
			Assert.Equal(saved, MapState());
		}
		finally
		{
			RootSystem.OpenLoadFileDialog = oldLoad;
			RootSystem.OpenSaveFileDialog = oldSave;
			CultureInfo.CurrentCulture = oldCulture;
			Directory.Delete(dir, true);
		}
	}
}
