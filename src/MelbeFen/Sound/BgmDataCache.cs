/*
 * Memoizes BgmData by path so each file is loaded at most once; later calls for the same path
 * return the same instance.
 */
using System.Collections.Generic;

namespace MelbeFen.Sound
{
	public class BgmDataCache
	{

		private static Dictionary<string, BgmData> mCache = new Dictionary<string, BgmData>();
		public static BgmData load(string key)
		{
			BgmData target = null;
			if (!mCache.TryGetValue(key, out target))
			{
				target = new BgmData();
				target.load(key);
				mCache.Add(key, target);
			}
			return target;
		}
	}
}
