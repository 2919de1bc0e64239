/*
 * Static registry of particle images, indexed in registration order, plus a fixed pool of 1000
 * particle objects created by Initialize. Emit reuses inactive pool entries; particles deactivate
 * themselves when their life ends.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Particle
{
	public class ParticleMgr
	{
		public class ImageInfo
		{
			public ImageInfo(string path, int num, Vector2 center)
			{
				// Registered paths are relative to data/System/Particle/.
				Path = @"data/System/Particle/" + path;
				Num = num;
				Center = center;
			}

			public string Path { get; set; }
			public int Num { get; set; }
			public Vector2 Center { get; set; }
		}

		static List<ImageInfo> sImageList = new List<ImageInfo>();

		public static void registImageInfo(ImageInfo info)
		{
			sImageList.Add(info);
		}

		public static ImageInfo getImageInfo(int idx)
		{
			return sImageList[idx];
		}

		//--
		static List<ParticleElement> sParticleList = new List<ParticleElement>(1000);

		//------------------
		public static void Initialize()
		{
			for (int i = 0; i < sParticleList.Capacity; i++)
			{
				GameObject obj = ParticleElement.Create();
				obj.hideFlags = HideFlags.HideInHierarchy;

				ParticleElement element = obj.AddComponent<ParticleElement>();
				element.init();

				sParticleList.Add(element);
				obj.SetActive(false);
			}
		}

		//------------------
		public static void Emit(CreateArgs args, int emit_num = 1)
		{
			int count = 0;
			foreach (ParticleElement element in sParticleList)
			{
				GameObject obj = element.gameObject;

				if (obj.activeSelf == false)
				{
					// count++ compares before incrementing: with emit_num 2 the first two inactive
					// entries are started and the third stops the scan. When fewer entries are
					// inactive, fewer particles are emitted, with no report.
					if (count++ >= emit_num)
					{
						break;
					}

					obj.SetActive(true);
					element.setParam(args);
				}
			}
		}
	}
}
