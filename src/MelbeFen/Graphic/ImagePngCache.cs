using System.Collections.Generic;
using System.IO;
using UnityEngine;

using MelbeFen.ToolBase;

namespace MelbeFen.Graphic
{
    /// <summary>
    /// PNG files read once and kept by path.
    /// </summary>
    public static class ImagePngCache
    {
        private static Dictionary<string, Texture2D> mCache = new Dictionary<string, Texture2D>();

        /// <summary>
        /// A missing file is logged and gives a 1x1 white texture, which is not cached, so the
        /// file is read once it exists.
        /// </summary>
        public static Texture2D load(string path)
        {
            Texture2D tex;
            if (mCache.TryGetValue(path, out tex)) {
                return tex;
            }

            tex = new Texture2D(1, 1);
            tex.name = path;
            if (!File.Exists(path)) {
                LogWindow.AddLog("Image", "not found: " + path);
                tex.SetPixel(0, 0, Color.white);
                tex.Apply();
                return tex;
            }
            tex.LoadImage(File.ReadAllBytes(path));
            mCache.Add(path, tex);
            return tex;
        }

        //--------------------------------
        // キャッシュ削除 (次の load でファイルを読み直す)
        public static void clear(string path)
        {
            mCache.Remove(path);
        }
    }
}
