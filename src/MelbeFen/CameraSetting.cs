using UnityEngine;

namespace MelbeFen
{
    /// <summary>
    /// Camera position: follows the player with its centre kept inside ScrollMin..ScrollMax, and
    /// shakes while a quake lasts. Moved by RootSystem every frame.
    /// </summary>
    public static class CameraSetting
    {
        public static Vector2 ScrollMin = Vector2.zero;
        public static Vector2 ScrollMax = Vector2.zero;

        private static Vector3 mPosition = new Vector3(0.0f, 0.0f, -10.0f);   // 揺れなしの位置
        private static float mQuakePower = 0.0f;
        private static int mQuakeFrame = 0;

        /// <summary>
        /// Shakes by up to power on each axis for seconds (at 60 frames a second).
        /// </summary>
        public static void setQuake(float power, float seconds)
        {
            mQuakePower = power;
            mQuakeFrame = (int)(seconds * 60.0f);
        }

        /// <summary>
        /// Camera position without the shake.
        /// </summary>
        public static Vector3 GetPosition()
        {
            return mPosition;
        }

        //--------------------------------
        // 更新
        public static void update()
        {
            // A destroyed player compares equal to null; the camera then stays where it was.
            MonoBehaviour player = RootSystem.getPlayerObject();
            if (player != null) {
                mPosition.x = player.transform.position.x;
                mPosition.y = player.transform.position.y;
            }
            mPosition.x = Mathf.Clamp(mPosition.x, ScrollMin.x, ScrollMax.x);
            mPosition.y = Mathf.Clamp(mPosition.y, ScrollMin.y, ScrollMax.y);

            // 揺れ
            Vector3 pos = mPosition;
            if (mQuakeFrame > 0) {
                mQuakeFrame--;
                pos.x += Random.Range(-mQuakePower, mQuakePower);
                pos.y += Random.Range(-mQuakePower, mQuakePower);
            }
            RootSystem.Camera.transform.position = pos;
        }
    }
}
