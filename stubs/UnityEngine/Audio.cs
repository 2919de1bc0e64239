// Stand-in for the Unity engine: audio without a sound device, Resources.Load and WWW on file URLs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum AudioType
	{
		UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24,
	}

	public sealed class AudioClip : Object
	{
		internal AudioClip(string name) { this.name = name; }
		/// <summary>
		/// No clip made in this stub sets length, so it reads 0, unlike Unity.
		/// </summary>
		public float length { get; internal set; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop, even for a non-looping clip; Unity clears it when the
		/// clip ends.
		/// </summary>
		public void Play() { isPlaying = (object)clip != null; }
		public void Stop() { isPlaying = false; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();
		static readonly string[] sSound = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" }, sImage = { ".png", ".jpg", ".jpeg" };

		// the file Resources/<path>.<extension> under the working directory
		public static Object Load(string path)
		{
			if (sLoaded.TryGetValue(path, out var found) && found) return found;
			string full = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "Resources"), path);
			string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (var f in Directory.GetFiles(dir, file + ".*")) {
				if (Path.GetFileNameWithoutExtension(f) != file) continue;
				string ext = Path.GetExtension(f).ToLowerInvariant();
				Object res = null;
				if (ext == ".prefab") res = new GameObject(file, true);
				else if (Array.IndexOf(sSound, ext) >= 0) res = new AudioClip(file);
				else if (Array.IndexOf(sImage, ext) >= 0) {
					var tex = new Texture2D(2, 2) { name = file };
					tex.LoadImage(File.ReadAllBytes(f));
					res = tex;
				}
				if ((object)res != null) return sLoaded[path] = res;
			}
			return null;
		}
		public static T Load<T>(string path) where T : Object => Load(path) as T;
	}

	public class WWW : IDisposable
	{
		readonly string mPath;

		public WWW(string url)
		{
			this.url = url;
			bytes = new byte[0];
			// Reads only file URLs, synchronously here; other schemes get an error, while Unity's
			// WWW fetches http asynchronously.
			if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { error = "unsupported URL: " + url; return; }
			string p = url.Substring(url.StartsWith("file:///", StringComparison.OrdinalIgnoreCase) ? 8 : 7);
			if (!Path.IsPathRooted(p)) p = "/" + p;
			try {
				mPath = Path.GetFullPath(p);
				bytes = File.ReadAllBytes(mPath);
			} catch (Exception e) {
				error = e.Message;
			}
		}

		public string url { get; }
		public bool isDone => true;
		public float progress => 1f;
		public byte[] bytes { get; }
		public string error { get; }
		public string text => Encoding.UTF8.GetString(bytes);

		public AudioClip GetAudioClip(bool threeD, bool stream) => GetAudioClip(threeD, stream, AudioType.UNKNOWN);
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) => error == null ? new AudioClip(Path.GetFileNameWithoutExtension(mPath)) : null;
		public void Dispose() { }
	}
}
