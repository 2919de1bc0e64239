using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen
{
    /// <summary>
    /// Framework root, added by each scene's root object (Title, Root). The camera and the
    /// singletons are made once for the whole run and kept across scene loads; every frame it
    /// updates the mouse, the camera and the debug drawing.
    /// </summary>
    public class RootSystem : MonoBehaviour
    {
        public delegate List<string> FileDialog(string filter = "");
        public static FileDialog OpenLoadFileDialog;
        public static FileDialog OpenSaveFileDialog;

        private static bool mIsMouseInitialized = false;
        private static Camera mCamera;
        private static MonoBehaviour mPlayerObject;

        public static Camera Camera { get { return mCamera; } }

        public static MonoBehaviour getPlayerObject() { return mPlayerObject; }
        public static void setPlayerObject(MonoBehaviour player) { mPlayerObject = player; }

        //--------------------------------
        // 初期化 (一度だけ)
        void Awake()
        {
            // Mouse.Initialize appends its entries, so it runs once per process.
            if (!mIsMouseInitialized) {
                mIsMouseInitialized = true;
                Device.Mouse.Initialize();
            }
            // The live camera marks that the kept objects exist, so they are made once for the run.
            if (mCamera != null) {
                return;
            }

            // カメラ: orthographicSize を画面の高さの半分にして 1 unit = 1 pixel
            GameObject camera_obj = new GameObject("MainCamera");
            mCamera = camera_obj.AddComponent<Camera>();
            mCamera.orthographic = true;
            mCamera.orthographicSize = mCamera.pixelHeight / 2.0f;
            camera_obj.transform.position = CameraSetting.GetPosition();
            DontDestroyOnLoad(camera_obj);

            // シングルトン (それぞれの Awake で instance になる)
            DontDestroyOnLoad(new GameObject("MapMgr").AddComponent<Map.MapMgr>().gameObject);
            DontDestroyOnLoad(new GameObject("SoundMgr").AddComponent<Sound.SoundMgr>().gameObject);
            DontDestroyOnLoad(new GameObject("BgmMgr").AddComponent<Sound.BgmMgr>().gameObject);
            DontDestroyOnLoad(new GameObject("Fader").AddComponent<Graphic.Fader>().gameObject);
        }

        //--------------------------------
        // 更新
        void Update()
        {
            Device.Mouse.Update();
            CameraSetting.update();
            DebugDraw.update();
        }

        void OnGUI()
        {
            ProcCalculator.drawGUI();
            Graphic.TextureVisualizer.drawGUI();
        }
    }
}
