/*
 * Loads one sound-effect clip the same way as BgmData: by file URL from disk when the file exists,
 * otherwise from Resources. The clip is played once on a given source.
 */
using System;
using System.IO;
using UnityEngine;

namespace MelbeFen.Sound
{
	public class SoundData
	{
		AudioClip mAudioClip;
		public bool load(string path)
		{
			ToolBase.LogWindow.AddLog("Sound", "Load :" + path);

			if (File.Exists(path)){
				string str = "file:///" + Application.dataPath + "/../" + path;
				WWW www = new WWW(str);
				while(!www.isDone);

				ToolBase.LogWindow.AddLog("Bgm", "Done. " + str);

				if (path.EndsWith(".ogg"))
				{
					mAudioClip = www.GetAudioClip(false, false, AudioType.OGGVORBIS);
				}
				else
				{
					mAudioClip = www.GetAudioClip(false, false);
				}
				www.Dispose();
			}else{
				ToolBase.LogWindow.AddLog("Sound", "Load From Resources");
				string fname = Path.GetDirectoryName(path) + @"/" + Path.GetFileNameWithoutExtension(path);
				mAudioClip = Resources.Load(fname) as AudioClip;
			}

			return true;
		}

		//---
		public void play(AudioSource source) {
			source.clip = mAudioClip;
			// loop is left as it is; an AudioSource does not loop by default.
			source.Play ();
		}
	}
}
