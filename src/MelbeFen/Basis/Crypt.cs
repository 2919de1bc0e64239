using System.Security.Cryptography;
using System.Text;

namespace MelbeFen.Basis
{
	/// <summary>
	/// Path hashes: the MD5 of the path text, with '\' read as '/' so both spellings match.
	/// </summary>
	public static class Crypt
	{
		public static byte[] getHash( string path )
		{
			using( var md5 = MD5.Create() )
			{
				return md5.ComputeHash( Encoding.UTF8.GetBytes( path.Replace( '\\', '/' ) ) );
			}
		}

		public static bool isEquals( byte[] a, byte[] b )
		{
			if( a.Length != b.Length )
			{
				return false;
			}
			for( int i = 0; i < a.Length; i++ )
			{
				if( a[ i ] != b[ i ] )
				{
					return false;
				}
			}
			return true;
		}
	}
}
