using System.Collections.Generic;
using System.IO;

namespace MelbeFen.Basis
{
	/// <summary>
	/// Little-endian byte buffer. Reads advance a cursor from the start; writes append at the end.
	/// A missing file gives an empty buffer, and reading past the end gives zero bytes.
	/// </summary>
	public class BinaryData
	{
		private List< byte > mData;
		private int mCursor = 0;

		/// <summary>
		/// 書き込み用の空データ
		/// </summary>
		public BinaryData()
		{
			mData = new List< byte >();
		}

		/// <summary>
		/// ファイルの読み込み
		/// </summary>
		public BinaryData( string path )
		{
			mData = File.Exists( path ) ? new List< byte >( File.ReadAllBytes( path ) ) : new List< byte >();
		}

		public int getSize(){ return mData.Count; }

		public bool isEOF(){ return mCursor >= mData.Count; }

		/// <summary>
		/// ファイルへの書き出し（上書き）
		/// </summary>
		public void save( string path )
		{
			File.WriteAllBytes( path, mData.ToArray() );
		}

		// 読み込み
		private uint read_( int byte_num )
		{
			uint value = 0;
			for( int i = 0; i < byte_num; i++ )
			{
				uint b = ( mCursor < mData.Count ) ? mData[ mCursor ] : (uint)0;
				value |= b << ( 8 * i );
				mCursor++;
			}
			return value;
		}

		public int readUnSigned1byte(){ return (int)read_( 1 ); }
		public int readUnSigned2byte(){ return (int)read_( 2 ); }
		public uint readUnSigned4byte(){ return read_( 4 ); }
		public int readSigned1byte(){ return (sbyte)read_( 1 ); }
		public int readSigned2byte(){ return (short)read_( 2 ); }
		public int readSigned4byte(){ return (int)read_( 4 ); }

		// 書き込み
		private void write_( uint value, int byte_num )
		{
			for( int i = 0; i < byte_num; i++ )
			{
				mData.Add( (byte)( value >> ( 8 * i ) ) );
			}
		}

		public void writeUnSigned1byte( int value ){ write_( (uint)value, 1 ); }
		public void writeUnSigned2byte( int value ){ write_( (uint)value, 2 ); }
		public void writeUnSigned4byte( uint value ){ write_( value, 4 ); }
		public void writeSigned2byte( int value ){ write_( (uint)value, 2 ); }
		public void writeSigned4byte( int value ){ write_( (uint)value, 4 ); }
	}
}
