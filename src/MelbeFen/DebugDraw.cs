using UnityEngine;
using MelbeFen.Primitive;

namespace MelbeFen
{
	/// <summary>
	/// Debug shapes shown for one frame: add them every frame, RootSystem calls update once a
	/// frame. While IsDraw is false nothing is kept and every shape is hidden.
	/// </summary>
	public static class DebugDraw
	{
		public static bool IsDraw = false;

		private static SphereDrawer sSphere = new SphereDrawer();
		private static RectDrawer sRect = new RectDrawer();

		public static void AddSphere( Vector3 pos, float radius, Color color )
		{
			if( IsDraw )
			{
				sSphere.addSphere( pos, radius, color );
			}
		}

		public static void AddRect( Vector3 tl, Vector3 tr, Vector3 bl, Vector3 br, Color color )
		{
			if( IsDraw )
			{
				sRect.addRect( tl, tr, bl, br, color );
			}
		}

		/// <summary>
		/// 更新（毎フレーム）
		/// </summary>
		public static void update()
		{
			sSphere.update();
			sRect.update();
		}
	}
}
