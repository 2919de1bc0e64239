/*
 * Runs the title screen. Start adds the system root, builds the logo, backdrop and prompt sprites
 * and loads the decide sound. Update pulses the prompt until a key or mouse press starts the game.
 * On that press it sets the fader to black at full alpha with a falling AlphaDiff, plays the
 * sound, clears all floors and loads the GameMain scene.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using MelbeFen.Object;
using MelbeFen.Sound;
using MelbeFen.Graphic;
using MelbeFen.Device;
using MelbeFen.Map;

public class Title : MonoBehaviour {
	SpriteObject mTitleLogo = null;
	SpriteObject mTitleBack = null;
	SpriteObject mTitleText = null;

	float mCount = 0;

	SoundData mDecideSound = new SoundData();

	void Start() {
		this.gameObject.AddComponent<MelbeFen.RootSystem>();

		{
			var obj = new GameObject("TitleLogo");
			mTitleLogo = obj.AddComponent<SpriteObject>();
			mTitleLogo.loadImage("data/System/Title.spr", 1, Vector2.zero);
			mTitleLogo.Position = new Vector3(-300, 480);
			mTitleLogo.DrawOrder = 1;
		}

		{
			var obj = new GameObject("TitleBack");
			mTitleBack = obj.AddComponent<SpriteObject>();
			mTitleBack.loadImage("data/System/TitleBack.spr", 1, Vector2.zero);
			mTitleBack.Position = new Vector3(-500, 600);
			mTitleBack.DrawScale = new Vector3(1280, 2, 1);
		}

		{
			var obj = new GameObject("TitleText");
			mTitleText = obj.AddComponent<SpriteObject>();
			mTitleText.loadImage("data/System/PressStart.spr", 1, Vector2.zero);
			mTitleText.Position = new Vector3(-80, 100);
			mTitleText.DrawScale = new Vector3(0.75f, 0.75f, 1);
			mTitleText.DrawOrder = 1;
		}

		SoundMgr.instance.loadSound("Decide", "Eodem/Sound/UI/sndTitleDecide");
	}

	void Update() {
		// Alpha is |sin(mCount)| with mCount rising 0.1 per frame, so the prompt blinks once about
		// every 31 frames (π / 0.1).
		mTitleText.DrawColor = new Color(1, 1, 1, Mathf.Abs(Mathf.Sin(mCount)));
		mCount += 0.1f;
		if (Mouse.IsPushMouse(0) || Input.anyKey) {
			Fader.instance.Color = Color.black;
			Fader.instance.Alpha = 1;
			Fader.instance.AlphaMax = 1;
			Fader.instance.AlphaDiff = -0.1f;
			SoundMgr.instance.playSound("Decide");
			MapMgr.instance.FloorMgr.allDeleteFloor();

			SceneManager.LoadScene("GameMain");
		}
	}
}
