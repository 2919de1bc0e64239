using UnityEngine;

namespace MelbeFen.Graphic
{
    /// <summary>
    /// A .spr image (a PNG holding num frames side by side) as one Sprite per frame, 1 pixel per
    /// unit. offset is the pivot in pixels from the frame's top-left corner.
    /// </summary>
    public class AnimSprite
    {
        private Sprite[] mImage;

        public int ImageNum { get { return mImage.Length; } }

        public AnimSprite(string path, int num, Vector2 offset = default(Vector2))
        {
            Texture2D tex = ImagePngCache.load(path);
            int width = tex.width / num;
            if (width < 1) width = 1;
            // Sprite pivots count from the bottom-left, so y is turned over.
            Vector2 pivot = new Vector2(offset.x / width, 1.0f - offset.y / tex.height);
            mImage = new Sprite[num];
            for (int i = 0; i < num; i++) {
                mImage[i] = Sprite.Create(tex, new Rect((i * width) % tex.width, 0, width, tex.height), pivot, 1.0f);
                mImage[i].name = path;
            }
        }

        /// <summary>
        /// The index wraps modulo the frame count; fractions are dropped.
        /// </summary>
        public Sprite getImage(float idx)
        {
            int num = mImage.Length;
            return mImage[((int)idx % num + num) % num];
        }
    }
}
