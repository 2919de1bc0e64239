/*
 * Scene-persistent singleton for music: it owns three AudioSources at a shared volume and maps
 * caller keys to cached BgmData. A second instance's GameObject is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Sound
{
	/**
	* バックグラウンド再生制御クラス
	*/
	public class BgmMgr : MonoBehaviour
	{
		//--------------------

		private List<AudioSource> mSourceList = new List<AudioSource>();

		//---
		private const int cSize = 3;
		private float mVolume = 0.5f;
		//----

		public static BgmMgr instance;

		//BGMオーディオリソース配列
		private Dictionary<string,BgmData> mBgm = new Dictionary<string,BgmData>();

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
		
		public AudioSource getAudioSource(int track=0){
			return mSourceList [track];
		}
		public void loadSound (string key, string path) {
			// Two keys loading the same path share one BgmData.
			mBgm[key] = BgmDataCache.load(path);
		}
		public void playSound (string key) {
			if (mBgm.ContainsKey (key)) {
				// Play and stop both use track 0, so playing another key replaces the current
				// music, and stopping any known key stops whatever is on track 0.
				mBgm[key].play(getAudioSource());
			}
		}

		//停止
		public void stopSound (string key) {
			if (mBgm.ContainsKey (key)) {
				mBgm[key].stop(getAudioSource());
			}
		}

	}
}
