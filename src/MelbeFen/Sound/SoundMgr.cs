/*
 * Scene-persistent singleton for sound effects: a pool of 16 AudioSources at one volume, caller
 * keys mapped to cached SoundData, and sources handed out in rotation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Sound
{
	/**
	* エフェクト再生制御クラス
	*/
	public class SoundMgr : MonoBehaviour
	{
		//--------------------

		private List<AudioSource> mSourceList = new List<AudioSource>();

		//---
		private const int cSize = 16;
		private int mCounter =0;
		private float mVolume = 0.5f;
		//------------------

		public static SoundMgr instance;

		//エフェクト音オーディオリソース配列
		private Dictionary<string,SoundData> mSound = new Dictionary<string,SoundData>();

		//----
		public void setVolume(float volume)
		{
			mVolume = volume;
			foreach(var it in mSourceList) {
				it.volume = mVolume;
			}
		}

		//-------
		void Awake(){
			//---
			if(instance == null){
				instance = this;
				DontDestroyOnLoad (gameObject);
			}else{
				Destroy(gameObject);
			}

			// プーリング
			for (int i = 0; i < cSize; i++) {
				mSourceList.Add (gameObject.AddComponent<AudioSource>());
			}
			setVolume (mVolume);
		}
		
		public AudioSource getAudioSource(){
			// Pre-increment, so the first call uses source 1, and a counter at 15 wraps to source
			// 0. A 17th overlapping sound reuses the source used 16 calls earlier and cuts it off
			// if still playing.
			return mSourceList [++mCounter % cSize];
		}
		public void loadSound (string key, string path) {
			mSound[key] = SoundDataCache.load(path);
		}
		public void playSound (string key) {
			if (mSound.ContainsKey (key)) {
				mSound[key].play(getAudioSource());
			}
		}
	}
}
