// The running program for the tests: the host's own set-up starts Title once, a key press goes on
// to GameMain as a user would, and every test then works in that one game scene.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }

public class GameFixture
{
	/// <summary>What the title showed, and what the frame of the key press left behind.</summary>
	public bool TitleShown;
	public float FaderAlphaAfterPress, FaderDiffAfterPress;
	public bool DecidePlayedOnPress, GameMainLoaded;

	public GameFixture()
	{
		string dir = System.AppDomain.CurrentDomain.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Game.csproj"))) dir = Path.GetDirectoryName(dir);
		Directory.SetCurrentDirectory(dir);
		Random.InitState(1);
		EngineLoop.SceneSetUp = Program.SetUpScene;
		EngineLoop.LoadScene("Title");
		Frames(3);
		TitleShown = Named("TitleLogo") != null && Named("TitleText") != null;
		Press(KeyCode.Space);
		FaderAlphaAfterPress = MelbeFen.Graphic.Fader.instance.Alpha;
		FaderDiffAfterPress = MelbeFen.Graphic.Fader.instance.AlphaDiff;
		DecidePlayedOnPress = Playing("sndTitleDecide");
		GameMainLoaded = Live<Root>().Length == 1 && Named("TitleLogo") == null;
		Frames(15);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++) EngineLoop.RunFrame();
	}

	/// <summary>Down for one frame, as the host's `press`.</summary>
	public static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		EngineLoop.RunFrame();
		Input.SetKey(key, false);
	}

	public static GameObject Named(string name)
	{
		return EngineLoop.AllObjects.FirstOrDefault(o => o.name == name);
	}

	public static T[] Live<T>() where T : Component
	{
		return EngineLoop.AllObjects.SelectMany(o => o.GetComponents<T>()).ToArray();
	}

	public static bool Playing(string clip)
	{
		return Live<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == clip);
	}

	/// <summary>
	/// Rebuilds the game scene the game's own way (Root.ResetScene: fade out, rebuild, fade in),
	/// so a test starts with one Nem at x 0 and the three enemies.
	/// </summary>
	public void Restart()
	{
		Input.mousePosition = Vector3.zero;
		Root.ResetScene();
		var old = MelbeFen.RootSystem.getPlayerObject();
		for (int i = 0; i < 60 && MelbeFen.RootSystem.getPlayerObject() == old; i++) EngineLoop.RunFrame();
		Frames(20);
	}
}
