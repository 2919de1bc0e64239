using UnityEngine;

namespace MelbeFen.Graphic
{
    /// <summary>
    /// A .spr image (a PNG holding num frames side by side) cut into one Texture2D per frame.
    /// Center is the drawing centre in pixels from the frame's top-left corner.
    /// </summary>
    public class AnimTexture
    {
        private string mPath;
        private Texture2D[] mImage;

        public Vector2 Center { get; set; }

        public AnimTexture(string path, int num, Vector2 center)
        {
            mPath = path;
            Center = center;

            Texture2D tex = ImagePngCache.load(path);
            // An image narrower than num frames (the 1x1 stand-in of a missing file) repeats its
            // first column in every frame.
            int width = tex.width / num;
            if (width < 1) width = 1;
            mImage = new Texture2D[num];
            for (int i = 0; i < num; i++) {
                // A single frame is the cached image itself.
                mImage[i] = (num == 1) ? tex : cut_(tex, (i * width) % tex.width, width);
            }
        }

        //--------------------------------
        // フレームの切り出し
        private Texture2D cut_(Texture2D src, int x, int width)
        {
            Texture2D tex = new Texture2D(width, src.height);
            tex.SetPixels(src.GetPixels(x, 0, width, src.height));
            tex.Apply();
            tex.name = mPath;
            return tex;
        }

        /// <summary>
        /// The index wraps modulo the frame count; fractions are dropped.
        /// </summary>
        public Texture2D getImage(float idx = 0)
        {
            int num = mImage.Length;
            return mImage[((int)idx % num + num) % num];
        }

        /// <summary>
        /// Center over the frame size: (0,0) top-left, (1,1) bottom-right.
        /// </summary>
        public Vector2 getPivot()
        {
            Texture2D tex = mImage[0];
            return new Vector2(Center.x / tex.width, Center.y / tex.height);
        }

        /// <summary>
        /// Shift of the unit mesh (-0.5..0.5, y up) that puts Center on the object's position.
        /// </summary>
        public Vector2 getOffset()
        {
            Vector2 pivot = getPivot();
            return new Vector2(0.5f - pivot.x, pivot.y - 0.5f);
        }

        public string getPath() { return mPath; }
    }
}
