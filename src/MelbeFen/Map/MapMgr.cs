/*
 * Keeps a single persistent map manager that creates the floor, tile and wind managers, ticks them
 * every frame and exposes them through the static instance. loadData reads a header of root
 * parameters from the given map file. It then loads floors, the sprite list and tiles from sibling
 * files that share the map file's base name.
 */
using UnityEngine;
using System.IO;

using MelbeFen.Basis;
using MelbeFen.Object;
using MelbeFen.ToolBase;

namespace MelbeFen.Map
{
    /// <summary>
    /// マップ管理クラス
    /// @brief 現在存在しているマップチップと, マップ内に存在している
    /// オブジェクトを管理する。
    ///
    /// []
    /// @brief ルートパラメータの扱い
    /// @brief データ編集ツールでルートパラメータをHeader情報に書き込み、
    /// @brief ここで読み込みを行う。
    /// []
    ///
    public class MapMgr
        : MonoBehaviour
    {
        /// <summary>
        /// Ids of the header records; each record starts with one byte holding this value.
        /// </summary>
        public enum RootParam
        {
            cScrollLimit,
        }

        TileMgr mTileMgr;
        FloorMgr mFloorMgr;
        WindMgr mWindMgr;
        Tool.MapEditor mEditor;

        // 定数
        public const float cPrecision = 10000.0f;  // データ保存時の実数の解像度
        // 外部アクセス許可
        public static MapMgr instance;
        public TileMgr TileMgr{ 
            get { return mTileMgr; } 
        }
        public FloorMgr FloorMgr{ 
            get { return mFloorMgr; } 
        }
        public WindMgr WindMgr{ 
            get { return mWindMgr; } 
        }
        public Tool.MapEditor Editor{ 
            get { return mEditor; } 
        }

        void Awake()
        {
            // The first MapMgr is kept alive across scene loads, and any later one destroys its
            // own GameObject, so the managers are built only once.
            if (instance == null) {  
                instance = this;
                initialize_();
                DontDestroyOnLoad(gameObject);
            } else {
                Destroy(gameObject);
            }
        }

        /// @brief USER : データのローディング
        /// @details
        /// このメソッドを作る前は、各ゲームシーンCreateでFloorMgr.loadData等を
        /// していたが、このメソッドを作ったことにより、MapMgr.instance.loadData
        /// に変更できるようになった。
        public void loadData(string file_path)
        {
            using(new Util.ScopedStopWatch("MapLoad")){
                // Backslashes become slashes so that the data/Map/ check also accepts
                // Windows-style paths.
                string mod_path = file_path.Replace("\\", "/");
                //read data
                {
                    // Paths outside data/Map/ are rejected before any file is read, leaving the
                    // current map unchanged.
                    if (mod_path.IndexOf("data/Map/") < 0) {
                        LogWindow.AddLog("MapMgr", "Load Error");
                        return;
                    }
                    BinaryData data = new BinaryData(mod_path);
                    while (data.isEOF() == false) {
                        // An id with no case consumes only its own byte, so the loop moves on to
                        // the next byte.
                        RootParam param = (RootParam)data.readUnSigned1byte();
                        switch (param) {
                            case RootParam.cScrollLimit:
                                // Four values scaled by cPrecision, read in the order max x, max
                                // y, min x, min y.
                                CameraSetting.ScrollMax.x=
                                    data.readUnSigned4byte() / cPrecision;
                                CameraSetting.ScrollMax.y =
                                    data.readUnSigned4byte() / cPrecision;
                                CameraSetting.ScrollMin.x =
                                    data.readUnSigned4byte() / cPrecision;
                                CameraSetting.ScrollMin.y =
                                    data.readUnSigned4byte() / cPrecision;
                                break;
                        }
                    }
      
                }
                // 床
                using (new Util.ScopedStopWatch("FloorLoad")) {
                    // Reads the sibling file with the same base name: data/Map/stage.map gives
                    // data/Map/stage.floor. When getSize reports zero, the existing floors,
                    // including the default one, stay in place.
                    BinaryData data = new BinaryData(Path.ChangeExtension(mod_path, "floor"));
                    if (data.getSize() > 0) {
                        instance.FloorMgr.loadData(data);
                    }
                }
                // スプライトリスト
                using (new Util.ScopedStopWatch("SpriteLoad")) {
                    // The sprite list is loaded before the tile data.
                    instance.TileMgr.loadSpriteList(Path.ChangeExtension(mod_path, "sprlist"));
                }
                // タイル
                using (new Util.ScopedStopWatch("TileLoad")) {
                    BinaryData data = new BinaryData(Path.ChangeExtension(mod_path, "tile"));
                    if (data.getSize() > 0) {
                        instance.TileMgr.loadData(data);
                    }
                }
            }
            
            LogWindow.AddLog("MapMgr", "Stage Data Loaded.");
        }

        /// <summary>
        /// インスタンスを作成
        /// </summary>
        void initialize_()
        {
            // The floor manager is created first; its initialize places the default floor.
            mFloorMgr = new FloorMgr();
            mFloorMgr.initialize();
            mTileMgr = new TileMgr();
            mTileMgr.initialize();
            mWindMgr = new WindMgr();
            mWindMgr.initialize();
        }

        /// <summary>
        /// エディタモードの起動
        /// </summary>
        public void OnMapEditor()
        {
            // Each call creates a new editor object, and Editor then refers to the latest one.
            GameObject go = new GameObject("MapEditor");
            mEditor = go.AddComponent<Tool.MapEditor>();
        }

        void Update()
        {
            mFloorMgr.update();
            mTileMgr.update();
            mWindMgr.update();
        }
    }
}
