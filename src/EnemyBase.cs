using MelbeFen;
using MelbeFen.Device;
using UnityEngine;

/// <summary>
/// 敵の基底.
/// EnemyMgr への登録、死亡時の削除、プレイヤーの拘束を受け持つ.
/// </summary>
public abstract class EnemyBase : CharaBase {
	private BindArgs mBindArgs = null;     // 拘束中の設定 (拘束中でなければ null)
	private PlayerBase mBindPlayer = null; // 拘束したプレイヤー (シーンが作り直されても新しいプレイヤーには触れない)
	private int mBindCount = 0;            // 抜け出すまでに残る攻撃ボタンの回数
	private bool mIsDeleted = false;

	/// <summary>
	/// プレイヤーを拘束中か.
	/// </summary>
	public bool IsBind { get { return mBindArgs != null; } }

	/// <summary>
	/// 初期化関数
	/// </summary>
	public override void Start() {
		base.Start();
		EnemyMgr.EnemyDollList.Add(this);
	}

	/// <summary>
	/// 破棄時の処理
	/// </summary>
	public override void OnDestroy() {
		endBind_();
		EnemyMgr.EnemyDollList.Remove(this);
		base.OnDestroy();
	}

	/// <summary>
	/// 更新関数
	/// </summary>
	public override void Update() {
		base.Update();

		// 死んだら削除 (Destroy の実行はフレームの終わり).
		if (IsDead) {
			if (!mIsDeleted) {
				mIsDeleted = true;
				endBind_();
				doDeleteProcess_();
				Destroy(gameObject);
			}
			return;
		}

		//拘束中
		if (IsBind) {
			var lPlayer = mBindPlayer;
			if (lPlayer == null || lPlayer.IsDead) {
				endBind_();
			} else if (lPlayer.mInput.isTrig(Keyboard.Key.Attack) && --mBindCount <= 0) {
				endBind_();
			} else {
				holdPlayer_(lPlayer);
			}
		}
	}

	/// <summary>
	/// 自分からプレイヤーへのベクトル.
	/// </summary>
	public Vector3 getVectorToPlayer() {
		var lPlayer = RootSystem.getPlayerObject();
		if (lPlayer == null) { return Vector3.zero; }
		return lPlayer.transform.position - transform.position;
	}

	/// <summary>
	/// プレイヤーの拘束開始.
	/// </summary>
	protected void startBind_(BindArgs args) {
		var lPlayer = getPlayer_();
		if (lPlayer == null) { return; }
		mBindArgs = args;
		mBindPlayer = lPlayer;
		mBindCount = args.BindCount;
		lPlayer.IsBinded = true;
		changeBindMotion_(args.BindMotion);
		holdPlayer_(lPlayer);
	}

	/// <summary>
	/// 拘束中のモーション変更. 自分は name、プレイヤーは DollName + name になる.
	/// </summary>
	protected void changeBindMotion_(string name) {
		var lPlayer = getPlayer_();
		if (!IsBind || lPlayer == null) { return; }
		// Forced, since the player's own Update may have asked for a motion earlier this frame.
		changeMotion(name, is_force: true);
		lPlayer.changeMotion(DollName + name, is_force: true);
	}

	/// <summary>
	/// 削除が実際に行われる直前の処理.
	/// </summary>
	protected abstract void doDeleteProcess_();

	private PlayerBase getPlayer_() {
		return RootSystem.getPlayerObject() as PlayerBase;
	}

	// プレイヤーを拘束位置に固定する.
	private void holdPlayer_(PlayerBase player) {
		player.Frip = Frip * mBindArgs.BindedFrip;
		Vector3 lPos = transform.position + new Vector3(mBindArgs.BindOffset.x * Frip, mBindArgs.BindOffset.y, 0f);
		// The collision point follows sideways only and stays on the floor it stands on; the
		// transform, set last, is where the player is drawn during the pin.
		var lPoint = player.getCharaPoint();
		lPoint.transform.position += new Vector3(lPos.x - player.transform.position.x, 0f, 0f);
		lPoint.Speed = Vector3.zero;
		lPoint.MoveHorizon = 0f;
		player.transform.position = lPos;
	}

	// 拘束の終了. プレイヤーは立ちに戻る (死んでいればダウン).
	private void endBind_() {
		if (!IsBind) { return; }
		mBindArgs = null;
		var lPlayer = mBindPlayer;
		if (lPlayer == null) { return; }
		lPlayer.IsBinded = false;
		lPlayer.changeMotion(lPlayer.IsDead ? "DownFront" : "Stand0", is_force: true);
	}
}
