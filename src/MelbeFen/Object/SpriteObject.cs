/*
 * Draws a DrawObject through a SpriteRenderer, copying its sort order, frame index and colour
 * every LateUpdate and, when a shader type is chosen, replacing the material's shader from
 * ShaderMgr.
 */
using UnityEngine;

using MelbeFen.Graphic;

namespace MelbeFen.Object
{
    public class SpriteObject
        : DrawObject
    {
        ShaderMgr.ShaderTypeId mShaderType = ShaderMgr.ShaderTypeId.cUnknown;
        public ShaderMgr.ShaderTypeId ShaderType {
            get{
                return mShaderType;
            }
            set{
                mShaderType = value;
                // Before Start has found the renderer the value is only stored, and Start applies
                // it; cUnknown keeps the renderer's current shader.
                if (mSpriteRenderer != null && mShaderType != ShaderMgr.ShaderTypeId.cUnknown) {
                    // Reading material gives this renderer its own material instance, so the
                    // shader change affects only this object.
                    mSpriteRenderer.material.shader = ShaderMgr.getShader(mShaderType);
                }
            }
        }
        protected AnimSprite mImage;

        private SpriteRenderer mSpriteRenderer;

        public override void Start()
        {
            base.Start();
            mSpriteRenderer = GetComponent<SpriteRenderer>();
            if(mSpriteRenderer == null) {
                mSpriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            }
            if (mShaderType != ShaderMgr.ShaderTypeId.cUnknown) {
                mSpriteRenderer.material.shader = ShaderMgr.getShader(mShaderType);
            }
        }

        public override void LateUpdate()
        {
            base.LateUpdate();
            // With no image set, the renderer is left untouched.
            if (mImage != null) {
                mSpriteRenderer.sortingOrder = DrawOrder;
                mSpriteRenderer.sprite = mImage.getImage(DrawIndex);
                mSpriteRenderer.color = DrawColor;
            }
        }

        public void loadImage(string path, int num, Vector2 offset) {
            mImage = new AnimSprite(path, num, offset);
        }
        /// <summary>
        /// Shares the given AnimSprite instead of loading a new one.
        /// </summary>
        public void setImage(AnimSprite image) {
            mImage = image;
        }
    }
}
