using System;
using System.Diagnostics;

namespace MelbeFen.Util
{
	/// <summary>
	/// Times a using block and reports it to ProcCalculator under the given name on Dispose.
	/// </summary>
	public class ScopedStopWatch : IDisposable
	{
		private string mName;
		private Stopwatch mWatch = Stopwatch.StartNew();

		public ScopedStopWatch( string name )
		{
			mName = name;
		}

		public void Dispose()
		{
			mWatch.Stop();
			ProcCalculator.setTime( mName, mWatch.Elapsed.TotalMilliseconds );
		}
	}
}
