/*
 * Plays one of several registered animations on a sprite. Subclasses add clips with addAnimation
 * and pick one by setting mAnimeIndex, and Update advances a shared frame counter and shows the
 * matching image.
 */
using UnityEngine;
using System.Collections.Generic;

using MelbeFen.Map;
using MelbeFen.Graphic;
using MelbeFen.Util;

namespace MelbeFen.Object
{
    public class PlaySpriteObject
        : PlayObject
    {
        struct AnimInfo {
            public AnimSprite Image;
            public float Speed;
        }

        /// <summary>
        /// -1 means no animation is playing; any other value indexes mAnimeList.
        /// </summary>
        protected int mAnimeIndex = -1;
        private List<AnimInfo> mAnimeList = new List<AnimInfo>();
        /// <summary>
        /// Not reset when mAnimeIndex changes.
        /// </summary>
        protected float mImageIndex = 0.0f;
        protected SpriteRenderer mSpriteRenderer;
        protected void addAnimation(string path, int image_num, float speed = 1.0f)
        {
            AnimInfo temp;
            temp.Image = new AnimSprite(path, image_num);
            temp.Speed = speed;
            mAnimeList.Add(temp);
        }

        public override void Start()
        {
            base.Start();
            mSpriteRenderer = GetComponent<SpriteRenderer>();
            // Adds a SpriteRenderer when the object has none.
            if (mSpriteRenderer == null) {
                gameObject.AddComponent<SpriteRenderer>();
                mSpriteRenderer = GetComponent<SpriteRenderer>();
            }
        }

        public override void Update()
        {
            base.Update();
            if (mAnimeIndex > -1) {
                // Advances by Speed per frame, not per second: with speed 0.5, ten frames add 5.
                mImageIndex += mAnimeList[mAnimeIndex].Speed;
                mSpriteRenderer.sprite = mAnimeList[mAnimeIndex].Image.getImage(mImageIndex);
            }
        }
    }
}
