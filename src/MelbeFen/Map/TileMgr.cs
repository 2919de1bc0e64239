using UnityEngine;
using System.Collections.Generic;

using MelbeFen;
using MelbeFen.Graphic;
using MelbeFen.Map;
using MelbeFen.Basis;

namespace MelbeFen.Map
{
	/// <summary>
	/// Owns the placed tiles and the sprite catalogue; a tile refers to its sprite by list
	/// position, so catalogue order matters.
	/// </summary>
	public class TileMgr
	{
		private List<Tile> mTileList = new List<Tile>();

		/// <summary>
		/// タイルリストの取得
		/// </summary>
		public List<Tile> getTileList(){ return mTileList; }

		/// <summary>
		/// 描画順にソートされたタイルリストの取得
		/// </summary>
		public List<Tile> getTileListSortByDrawOrder()		
		{ 
			// Works on a copy so the stored list order, which sets save order, stays as it is.
			List<Tile> tile_list = new List<Tile>( mTileList);
			// List.Sort is not stable; reversing first only changes how equal keys may end up, it
			// guarantees no order among them.
			tile_list.Reverse();
			tile_list.Sort(
				( Tile a, Tile b ) =>
				{
					// Draw order outweighs z: one order step is 100000, and a z gap of 1.0 adds
					// only 10000, so z decides only within the same order. A z gap above 10 would
					// outweigh one order step, and large products can overflow int.
					return -100000*( a.DrawOrder - b.DrawOrder)
						+ (int)( 10000.0f * ( a.Position.z - b.Position.z));
				});
			
			return tile_list;
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public void initialize(){
		}
	
		/// <summary>
		/// アップデート処理
		/// </summary>
		public void update()
		{
			foreach( Tile tile in mTileList)
			{
				// Clears each tile's per-frame done state so it can be handled again next frame.
				tile.resetDone();
			}
		}

		/// <summary>
		/// タイルを追加する
		/// </summary>
		public void entryTile( Tile new_tile, Vector3 pos)
		{
			// Only x and y are taken; the tile keeps its own z.
			new_tile.Position.x = pos.x;
			new_tile.Position.y = pos.y;
			mTileList.Add( new_tile);
		}

		/// <summary>
		/// タイルのリスト番号を取得
		/// </summary>
		public int getTileIndex( Tile target_tile)
		{
			// Matches by reference; returns -1 when the tile is not in the list.
			int idx = 0;
			foreach( Tile tile in getTileList())
			{
				if( target_tile == tile){ return idx;}
				idx ++;
			}

			return -1;
		}

		/// <summary>
		/// 指定したタイルを削除する
		/// </summary>
		public void deleteTile( Tile delete_tile)
		{
			mTileList.Remove( delete_tile);
			// Removes the list entry and destroys the GameObject, so the tile must not be used
			// afterwards.
			GameObject.Destroy( delete_tile.gameObject);
		}

		/// <summary>
		/// 全てのタイルを削除する
		/// </summary>
		public void allDeleteTile()
		{
			foreach( Tile delete_tile in mTileList)
			{
				GameObject.Destroy( delete_tile.gameObject);
			}

			mTileList.Clear();
		}

		/// <summary>
		/// マップデータの読み込み
		/// </summary>
		public void loadData( BinaryData data)
		{
			// Loading replaces the whole map; existing tiles are destroyed first.
			allDeleteTile();

			// Reads tiles back to back until the data ends, so the data holds tiles only, with no
			// count or header.
			while( data.isEOF() == false)
			{
				Tile tile = Tile.Create().AddComponent<Tile>();
				tile.loadData( data);
				mTileList.Add( tile);
			}

			// Post-processing runs only after every tile has loaded, so it can rely on the full
			// list.
			foreach( Tile tile in getTileList())
			{
				tile.loadPostProcess();
			}
		}

		/// <summary>
		/// マップデータの保存
		/// </summary>
		public void saveData( ref BinaryData data)
		{
			foreach( Tile tile in getTileList())
			{
				tile.saveData( ref data);
			}
		}

		/// <summary>
		/// タイルのスプライト情報
		/// </summary>
		public class TileSpriteInfo
		{
			private string mPath;
			private byte[] mPathHash;
			private int		mNum;
			private AnimTexture mTexture;
		
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public TileSpriteInfo( string path, int num, Vector2 center)
			{
				mPath = path;
				// The hash is what tiles and lookups compare, not the path text.
				mPathHash = Crypt.getHash( path);
				mNum = num;
				mTexture = new AnimTexture( path, mNum, center);
			}
			
			/// <summary>
			/// パスの取得
			/// </summary>
			public string	getPath(){ return mPath;}

			public byte[]	getPathHash(){ return mPathHash;}

			/// <summary>
			/// 枚数の取得
			/// </summary>
			public int		getNum(){ return mNum;}

			/// <summary>
			/// 画像の取得
			/// </summary>
			public AnimTexture	getTexture(){ return mTexture;}
		};

		private List<TileSpriteInfo> mTileSpriteInfo = new List<TileSpriteInfo>();
		
		/// <summary>
		/// タイルスプライト情報リストの取得
		/// </summary>
		public List<TileSpriteInfo>	getTileSpriteInfo(){ return mTileSpriteInfo;}
		
		/// <summary>
		/// タイルスプライトのリスト番号の取得
		/// </summary>
		public int getSpriteIndex( byte[] path_hash)
		{
			int idx = 0;
			foreach( TileSpriteInfo info in mTileSpriteInfo)
			{
				// Compares by path hash; returns the first match or -1.
				if( Crypt.isEquals( info.getPathHash(), path_hash))
				{
					return idx;
				}
				idx ++;
			}
			
			return -1;
		}

		/// <summary>
		/// タイルスプライトの追加
		/// </summary>
		public void addSprite( TileSpriteInfo info)
		{	
			for( int i=0; i<mTileSpriteInfo.Count; i++)
			{
				TileSpriteInfo info_src = mTileSpriteInfo[i];
				// A sprite whose path is already listed is rebuilt in place, keeping its index so
				// tiles that refer to it stay valid.
				if( info_src.getPath() == info.getPath())
				{
					// キャッシュ削除
					ImagePngCache.clear( info_src.getPath());

					// The rebuild keeps the stored count and centre, not the ones on the new info.
					mTileSpriteInfo[i] = new TileSpriteInfo( info_src.getPath(), info_src.getNum(), info_src.getTexture().Center);
					return;
				}
			}

			mTileSpriteInfo.Add( new TileSpriteInfo( info.getPath(), info.getNum(), info.getTexture().Center));
		}

		/// <summary>
		/// スプライトの削除
		/// </summary>
		public void deleteSprite( TileSpriteInfo info)
		{
			// The index must be taken before the sprite is removed from the list.
			int index = getSpriteIndex( info.getPathHash());
			
			// 該当するタイルを削除
			List<Tile> delete_list = new List<Tile>();
			foreach( Tile tile in mTileList)
			{
				// Tiles that use this sprite are collected first, since deleting while iterating
				// mTileList would change it mid-loop.
				if( tile.getIndex() == index)
				{
					delete_list.Add( tile);
				}
			}
			foreach( Tile tile in delete_list){ deleteTile( tile);}
			
			// Removing an entry shifts later sprites down one index; tiles find theirs by path
			// hash (getIndex), so they follow the shift.
			mTileSpriteInfo.Remove( info);
		}
	
		/// <summary>
		/// スプライトリストの保存
		/// </summary>
		public void saveSpriteList( string path)
		{
			System.IO.FileInfo fi = new System.IO.FileInfo( path);
			try
			{
				// Each line is "count,centreX,centreY,path". Create truncates an old file, so a
				// shorter list leaves no stale lines behind.
				using( System.IO.StreamWriter sw = new System.IO.StreamWriter( fi.Create(), System.Text.Encoding.UTF8))
				{
					foreach( TileSpriteInfo info in mTileSpriteInfo)
					{
						string str = "";
						str += info.getNum().ToString() + ",";
						// Floats are written with the invariant culture's decimal point, so a
						// comma decimal mark never splits them into extra fields.
						str += info.getTexture().Center.x.ToString( System.Globalization.CultureInfo.InvariantCulture) + ",";
						str += info.getTexture().Center.y.ToString( System.Globalization.CultureInfo.InvariantCulture) + ",";
						string img_path = info.getPath();
						img_path = img_path.Replace( "\\", "/");
						{	// 共通経路以下を相対経路にする
							// Paths are saved relative to the list file's folder (with "../" when
							// outside it), with forward slashes, as loadSpriteList joins them.
							string room_path = System.IO.Path.GetFullPath( System.IO.Path.GetDirectoryName( path)).Replace( "\\", "/") + "/";
							img_path = System.Uri.UnescapeDataString( new System.Uri( room_path).MakeRelativeUri( new System.Uri( System.IO.Path.GetFullPath( img_path))).ToString());
							img_path = img_path.Replace( "//", "/");	// Windowsなら「/」で終わっている筈だけど、
																		// 重複しないように消しておく
						}
						str += img_path;
						sw.WriteLine( str);
					}
				}
			}
			catch( System.Exception e)
			{
				Debug.Log( e);
				return;
			}
		}
		
		/// <summary>
		/// スプライトリストの読み込み
		/// </summary>
		public void loadSpriteList( string path)
		{
			// A missing file leaves the current catalogue untouched.
			if( System.IO.File.Exists( path) == false){ return;}
			System.IO.FileInfo fi = new System.IO.FileInfo( path);
			try
			{
				// The catalogue is cleared before reading; a bad line stops the load there and
				// keeps only the lines read so far.
				mTileSpriteInfo.Clear();
				using( System.IO.StreamReader sr = new System.IO.StreamReader( fi.OpenRead(), System.Text.Encoding.UTF8))
				{
					while( sr.EndOfStream == false)
					{
						string[] line_data = sr.ReadLine().Split(',');
						
						int num = int.Parse( line_data[0]);
						Vector2 center = new Vector2( float.Parse( line_data[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse( line_data[2], System.Globalization.CultureInfo.InvariantCulture));
						// The path is read back relative to the list file's folder, matching what
						// saveSpriteList writes.
						string img_path = System.IO.Path.GetDirectoryName( path).Replace( "\\", "/") + "/" + line_data[3];
						mTileSpriteInfo.Add( new TileSpriteInfo( img_path, num, center));
					}
				}
			}
			catch( System.Exception e)
			{
				Debug.Log( e);
				return;
			}
		}
	};
}
