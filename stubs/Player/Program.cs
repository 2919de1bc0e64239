// Stand-in for the Unity player: sets a scene up (scenes are not written; each is one object made
// here) and runs frames from commands read on standard input, one a line.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		EngineLoop.SceneSetUp = SetUpScene;
		EngineLoop.LoadScene(args.Length > 0 ? args[0] : "Title");

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			runCommand_(line.Trim());
		}
		return 0;
	}

	/// <summary>
	/// The whole content of each scene: Title = an object with Title, GameMain = one with Root.
	/// </summary>
	public static void SetUpScene(string name)
	{
		switch (name)
		{
			case "Title": new GameObject("Title").AddComponent<Title>(); break;
			case "GameMain": new GameObject("GameMain").AddComponent<Root>(); break;
			default: Debug.Log("シーン[" + name + "]が見つかりません"); break;
		}
	}

	static void runCommand_(string line)
	{
		string[] word = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (word.Length == 0 || word[0].StartsWith("#")) return;
		string arg = word.Length > 1 ? word[1] : "";
		switch (word[0])
		{
			case "frames":
				for (int i = 0, n = int.Parse(arg); i < n; i++) EngineLoop.RunFrame();
				break;
			case "hold": Input.SetKey(parseKey_(arg), true); break;
			case "release": Input.SetKey(parseKey_(arg), false); break;
			case "press":
				// 1フレームだけ押す
				Input.SetKey(parseKey_(arg), true);
				EngineLoop.RunFrame();
				Input.SetKey(parseKey_(arg), false);
				break;
			case "mouse":
				{
					string[] xy = arg.Split(' ');
					Input.mousePosition = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
				}
				break;
			case "click":
				{
					int button = arg == "" ? 0 : int.Parse(arg);
					Input.SetMouseButton(button, true);
					EngineLoop.RunFrame();
					Input.SetMouseButton(button, false);
				}
				break;
			case "type": Input.TypeText(arg); break;
			case "show": show_(); break;
			default: Console.WriteLine("unknown command: " + line); break;
		}
	}

	static KeyCode parseKey_(string name)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	/// <summary>
	/// Prints the stand-in's screen: renderers of active objects, the last GUI pass and the
	/// playing sounds.
	/// </summary>
	static void show_()
	{
		Console.WriteLine("== frame " + Time.frameCount);
		foreach (GameObject go in EngineLoop.AllObjects)
		{
			if (!go.activeSelf) continue;
			foreach (Renderer r in go.GetComponents<Renderer>())
			{
				if (!r.enabled) continue;
				string image = "-";
				float alpha = 1;
				if (r is SpriteRenderer sr)
				{
					if (sr.sprite != null) image = sr.sprite.texture.name;
					alpha = sr.color.a;
				}
				else if (r is MeshRenderer && r.material.mainTexture != null)
				{
					image = r.material.mainTexture.name;
					alpha = r.material.color.a;
				}
				Vector3 p = go.transform.position;
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "object {0} ({1:0.#}, {2:0.#}) order {3} image {4} alpha {5:0.##}",
					go.name, p.x, p.y, r.sortingOrder, image, alpha));
			}
			foreach (AudioSource a in go.GetComponents<AudioSource>())
			{
				if (a.isPlaying && a.clip != null)
					Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "sound {0} loop {1} volume {2:0.##}", a.clip.name, a.loop, a.volume));
			}
		}
		foreach (string s in GUI.Drawn) Console.WriteLine("gui " + s);
	}
}
