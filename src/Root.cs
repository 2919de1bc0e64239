/*
 * A Unity behaviour that sets up the framework on Awake, installs Windows Forms file dialogs as
 * its load and save callbacks, and builds a test scene. ResetScene raises a static flag and starts
 * a fade-out. Update waits until the fade is fully opaque, then removes the player and enemies,
 * starts a fade-in and rebuilds the scene. The Home key opens the map editor.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class Root : MonoBehaviour 
{
	// --- DLLインポート ---
	[DllImport("user32.dll")]
	private static extern void SaveFileDialog();
	[DllImport("user32.dll")]
	private static extern void OpenFileDialog();

	/// <summary>
	/// Shared by the static ResetScene and the instance Update. StartScene clears it.
	/// </summary>
	private static bool sIsResetScene = false;
	

	/// 初期化
    private void Awake() 
	{
		gameObject.AddComponent<MelbeFen.RootSystem>();
		MelbeFen.RootSystem.OpenLoadFileDialog = openLoadFileDialog;
		MelbeFen.RootSystem.OpenSaveFileDialog = openSaveFileDialog;

		ParticleSystem.Initialize();


		MelbeFen.DebugDraw.IsDraw = false;
		MelbeFen.ProcCalculator.IsDraw = true;


		// Runs last, after the root system and particle images exist.
		StartScene();
	}


	/// ゲーム開始
	public static void StartScene()
	{
		sIsResetScene = false;

		// マップ挿入
		MelbeFen.Map.MapMgr.instance.loadData("data/Map/PlayerTestField/Mofa.mapdata");

		MelbeFen.Sound.BgmMgr.instance.loadSound("TestBGM", "data/Bgm/TestBGM.ogg");

		// プレイヤー挿入
		GameObject player_object = new GameObject();
		player_object.AddComponent<Nem>();

		// 敵挿入
		GameObject enemy_object;
		enemy_object = new GameObject();
		enemy_object.AddComponent<TestEnemy>();
		// The three enemies reuse one variable and are placed at x = 200, 400 and 900.
		enemy_object.transform.position = new Vector3(200, 0, 0);
		enemy_object = new GameObject();
		enemy_object.AddComponent<TestEnemy>();
		enemy_object.transform.position = new Vector3(400, 0, 0);
		enemy_object = new GameObject();
		enemy_object.AddComponent<TestEnemy>();
  		enemy_object.transform.position = new Vector3(900, 0, 0);

		MelbeFen.Sound.BgmMgr.instance.setVolume(1);
		MelbeFen.Sound.BgmMgr.instance.stopSound("TestBGM");
		MelbeFen.Sound.BgmMgr.instance.playSound("TestBGM");
	}


	/// 追加初期化
	public static void ResetScene()
	{
		sIsResetScene = true;

		// フェードアウト開始
		MelbeFen.Graphic.Fader.instance.AlphaMax = 1.0f;
		MelbeFen.Graphic.Fader.instance.AlphaDiff = 0.1f;
	}


	/// 更新
    private void Update() 
	{
		// Update compares Alpha with exactly 1.0f, so the rebuild waits until the fader reaches
		// full opacity.
		if(sIsResetScene &&
		   MelbeFen.Graphic.Fader.instance.Alpha == 1.0f)
		{
			Destroy(MelbeFen.RootSystem.getPlayerObject().gameObject);

			EnemyMgr.DeleteAllEnemy();

			// フェードイン開始
			MelbeFen.Graphic.Fader.instance.Alpha = 1.0f;
			MelbeFen.Graphic.Fader.instance.AlphaMax = 1.0f;
			MelbeFen.Graphic.Fader.instance.AlphaDiff = -0.1f;

			// 開始
			StartScene();
		}


		// マップエディタ処理
		if(Input.GetKeyDown(KeyCode.Home) &&
		   MelbeFen.Map.MapMgr.instance.Editor == null)
		{
			// The editor opens only when none is already open.
			MelbeFen.Sound.SoundMgr.instance.playSound("Decide");
			MelbeFen.Map.MapMgr.instance.OnMapEditor();
		}
		
	}


	/// 書き出しダイアログ
	private List<string> openSaveFileDialog(string filter = "")
	{
		System.Windows.Forms.SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog();
		fileDialog.Filter = filter;
		fileDialog.ShowDialog();

		return new List<string>(fileDialog.FileNames);
	}


	/// 読み込みダイアログ
	private List<string> openLoadFileDialog(string filter = "")
	{
		System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
		fileDialog.Filter = filter;
		// The open dialog allows several files, so the returned list may hold more than one path.
		fileDialog.Multiselect = true;
		fileDialog.ShowDialog();

		return new List<string>(fileDialog.FileNames);
	}
}
