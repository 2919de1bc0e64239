/*
 * Advances a frame index by AnimSpeed every LateUpdate and hands it to DrawIndex, wrapping for
 * looped animations and holding the last frame otherwise.
 */
using UnityEngine;

namespace MelbeFen.Object
{
    /*
     * アニメーションするスプライト
     */
    public class SpriteAnimObject : SpriteObject
    {
        public delegate void AnimEndCallBackDelegate(SpriteAnimObject self);

        public bool Loop { get; set; } = true;

        public float AnimSpeed { get; set; } = 1.0f;

        public float CurrentIndex { get; set; }

        public AnimEndCallBackDelegate AnimEndCallBack { get; set; } = (SpriteAnimObject self) => { };

        public override void LateUpdate()
        {
            base.LateUpdate();

            // The index is published before it advances, so the first frame drawn is the starting
            // index.
            DrawIndex = CurrentIndex;
            CurrentIndex += AnimSpeed;

            if (mImage != null && CurrentIndex > mImage.ImageNum)
            {
                // The callback runs before wrapping or clamping; a non-looping animation stops by
                // zeroing AnimSpeed, so it fires once unless AnimSpeed is raised again.
                AnimEndCallBack(this);
                if (Loop)
                {
                    CurrentIndex = CurrentIndex % mImage.ImageNum;
                }
                else
                {
                    CurrentIndex = mImage.ImageNum - 1;
                    AnimSpeed = 0;
                }
            }
        }
    }
}
