using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace MelbeFen
{
	/// <summary>
	/// Keeps the latest time of each named scope and lists them on screen while IsDraw is set.
	/// </summary>
	public static class ProcCalculator
	{
		public static bool IsDraw = false;

		private static Dictionary< string, double > sTime = new Dictionary< string, double >();

		public static void setTime( string name, double ms )
		{
			sTime[ name ] = ms;
		}

		/// <summary>
		/// 処理時間の表示（OnGUIから呼ぶ）
		/// </summary>
		public static void drawGUI()
		{
			if( !IsDraw )
			{
				return;
			}
			float y = 10.0f;
			foreach( var pair in sTime )
			{
				GUI.Label( new Rect( 10.0f, y, 300.0f, 20.0f ), pair.Key + ": " + pair.Value.ToString( "0.00", CultureInfo.InvariantCulture ) + "ms" );
				y += 20.0f;
			}
		}
	}
}
