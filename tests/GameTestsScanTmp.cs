using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using static GameFixture;

[Collection("Game")]
public class GameTestsScan
{
	readonly GameFixture mGame; readonly ITestOutputHelper mOut;
	public GameTestsScan(GameFixture game, ITestOutputHelper o) { mGame = game; mOut = o; }
	static PlayerBase Player { get { return (PlayerBase)MelbeFen.RootSystem.getPlayerObject(); } }
	void freshScene(int seed)
	{
		mGame.Restart();
		foreach (var b in Live<NemBeam>()) UnityEngine.Object.Destroy(b.gameObject);
		EngineLoop.RunFrame();
		MelbeFen.CameraSetting.setQuake(0, 0);
		UnityEngine.Random.InitState(seed);
	}
	string run(EnemyBase a, int n)
	{
		string log = "", pre = "", apre = "";
		for (int f = 0; f < n; f++) {
			var pl = Player;
			EngineLoop.RunFrame();
			if (Player != pl) { log += f + ":RESET"; break; }
			var m = Player.getMotionName();
			if (m != pre) { log += f + ":" + m + "(" + Player.HP + ") "; pre = m; }
			var am = a ? a.getMotionName() + a.Frip : "dead";
			if (am != apre) { log += f + ":A" + am + "x" + a.transform.position.x.ToString("0") + " "; apre = am; }
		}
		return log;
	}
	[Fact]
	public void Scan()
	{
		for (int seed = 1; seed <= 20; seed++) {
			freshScene(seed);
			var a = EnemyMgr.EnemyDollList.OrderBy(e => Mathf.Abs(e.transform.position.x - 200)).First();
			Frames(30);
			string log = $"A x{a.transform.position.x:0} {a.getMotionName()} f{a.Frip} | ";
			Input.SetKey(KeyCode.LeftArrow, true); Input.SetKey(KeyCode.C, true);
			for (int i = 0; i < 60 && Player.transform.position.x <= a.transform.position.x + 60; i++) EngineLoop.RunFrame();
			Input.SetKey(KeyCode.LeftArrow, false); Input.SetKey(KeyCode.C, false);
			log += $"nem x{Player.transform.position.x:0} | ";
			mOut.WriteLine($"dash {seed}: " + log + run(a, 150));
		}
	}
}
