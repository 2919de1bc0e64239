/*
 * Loads one music clip and plays it looping on a given AudioSource.
 */
using System;
using System.IO;
using UnityEngine;

namespace MelbeFen.Sound
{
	public class BgmData
	{
		AudioClip mAudioClip;
		public bool load(string path)
		{
			ToolBase.LogWindow.AddLog("Bgm", "Load :" + path);

			if(File.Exists(path)){
				// A file found on disk is fetched as a file URL relative to the folder above
				// Application.dataPath, waiting until the fetch is done.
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
				ToolBase.LogWindow.AddLog("Bgm", "Load From Resources");
				// Resources.Load takes the path without extension: "bgm/title.ogg" becomes
				// "bgm/title". If nothing loads, the clip stays null and load still returns true.
				string fname = Path.GetDirectoryName(path) + @"/" + Path.GetFileNameWithoutExtension(path);
				mAudioClip = Resources.Load(fname) as AudioClip;
			}

			return true;
		}

		//---
		public void play(AudioSource source) {
			source.clip = mAudioClip;
			source.loop = true;
			source.Play ();
		}
		public void stop(AudioSource source) {
			source.Stop ();
		}
	}
}
