/*
 * Memoizes SoundData by path so each file is loaded at most once and repeat calls share the
 * instance.
 */
using System.Collections.Generic;

namespace MelbeFen.Sound
{
	public class SoundDataCache
	{
		private static Dictionary<string, SoundData> mCache = new Dictionary<string, SoundData>();
		public static SoundData load(string key)
		{
			SoundData target = null;
			if (!mCache.TryGetValue(key, out target))
			{
				target = new SoundData();
				target.load(key);
				mCache.Add(key, target);
			}
			return target;
		}
	}
}
