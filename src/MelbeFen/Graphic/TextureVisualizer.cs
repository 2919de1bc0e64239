using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Graphic
{
    /// <summary>
    /// Debug view of registered textures, drawn side by side at the top left while DebugDraw.IsDraw.
    /// </summary>
    public static class TextureVisualizer
    {
        private const float cSize = 128.0f;
        private static List<Texture> mTextureList = new List<Texture>();

        public static void addTexture(Texture tex)
        {
            mTextureList.Add(tex);
        }

        //--------------------------------
        // 描画 (RootSystem.OnGUI から呼ぶ)
        public static void drawGUI()
        {
            if (!DebugDraw.IsDraw) {
                return;
            }
            float x = 0.0f;
            foreach (Texture tex in mTextureList) {
                GUI.DrawTexture(new Rect(x, 0.0f, cSize, cSize), tex);
                x += cSize;
            }
        }
    }
}
