using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// ログ：keeps every line as "[key] msg" and prints it to the console.
	/// </summary>
	public static class LogWindow
	{
		private static List< string > sLog = new List< string >();

		public static void AddLog( string key, object msg )
		{
			string line = "[" + key + "] " + msg;
			sLog.Add( line );
			Debug.Log( line );
		}
	}
}
