/*
 * Builds a screen-space wind field each frame. Wind sources queued with addWind are drawn as soft
 * circles into a 256x256 render texture over a neutral background, and the pixels are then copied
 * into a readable texture that getWindVector samples at a world position. Red and green hold the
 * wind direction mapped from -1..1 into 0..1, and alpha holds its strength, so the neutral colour
 * decodes to no wind. The queue is emptied after each update, so sources must be added again every
 * frame. initialize must run before update or getWindVector.
 */
using UnityEngine;
using System.Collections.Generic;

using MelbeFen.Graphic;

namespace MelbeFen.Map
{
    public class WindMgr
    {
        public class WindInfo
        {
            public enum TypeId
            {
                cCircle,
                cDirectionalCircle,
            }
            public TypeId Type;
            public Vector2 Pos = Vector2.zero;
            public Vector2 Size = Vector2.one;
            public Vector2 Direction = Vector2.zero;
            public float Power = 1.0f;
        }

        public RenderTexture mRenderTexture;
        private List<WindInfo> mWindList = new List<WindInfo>(256);
        public RenderTexture RenderTexture{
            get { return mRenderTexture; }
        }
        public void initialize()
        {
            mRenderTexture = new RenderTexture(256, 256, 0, RenderTextureFormat.ARGB32);
            mMaterial = new Material(Shader.Find("Unlit/TransparentWithAlpha"));
            mWindValue = new Texture2D(mRenderTexture.width, mRenderTexture.height);
            //予め1x1の無風値のTextureを作成しておき、offscreen描画をクリアする際に使用する
            mDefaultValue = new Texture2D(1, 1);
            // (0.5, 0.5) decodes to a zero vector in getWindVector.
            mDefaultValue.SetPixel(0, 0, new Color(0.5f, 0.5f, 0.0f, 1.0f));
            mDefaultValue.Apply();

            mEmissionCircleWind = new Texture2D(32, 32, TextureFormat.RGBA32, true);
            for (int y = 0; y < mEmissionCircleWind.height; ++y) {
                for (int x = 0; x < mEmissionCircleWind.width; ++x) {
                    // Offset of this texel from the centre at (16,16).
                    Vector2 vector = new Vector2(x, y) - new Vector2(32 / 2, 32 / 2);
                    float magnitude = vector.magnitude;
                    // Alpha falls linearly from 1 at the centre to 0 at 16 texels out and stays 0
                    // beyond that, so the corners are transparent.
                    float alpha = Mathf.Max(0.0f, 1.0f - magnitude / (32 / 2));
                    // Normalising makes each texel point away from the centre; halved and offset it
                    // maps -1..1 to 0..1. The exact centre has no direction and stays at 0.5.
                    vector = (magnitude > 0.0f ? vector / magnitude : Vector2.zero) * 0.5f + new Vector2(0.5f, 0.5f);
                    mEmissionCircleWind.SetPixel(x, y, new Color(vector.x, vector.y, 0.0f, alpha));
                }
            }
            mEmissionCircleWind.filterMode = FilterMode.Trilinear;
            mEmissionCircleWind.Apply();

            mWhiteCircleWind = new Texture2D(32, 32, TextureFormat.RGBA32, true);
            for (int y = 0; y < mWhiteCircleWind.height; ++y) {
                for (int x = 0; x < mWhiteCircleWind.width; ++x) {
                    Vector2 vector = new Vector2(x, y) - new Vector2(32 / 2, 32 / 2);
                    float magnitude = vector.magnitude;
                    float alpha = Mathf.Max(0.0f, 1.0f - magnitude / (32 / 2));
                    // Same falloff, but white, so the colour comes from the material tint set in
                    // update.
                    mWhiteCircleWind.SetPixel(x, y, new Color(1.0f, 1.0f, 1.0f, alpha));
                }
            }
            mWhiteCircleWind.filterMode = FilterMode.Trilinear;
            mWhiteCircleWind.Apply();

            MelbeFen.Graphic.TextureVisualizer.addTexture(mEmissionCircleWind);
            MelbeFen.Graphic.TextureVisualizer.addTexture(mWhiteCircleWind);
            MelbeFen.Graphic.TextureVisualizer.addTexture(mRenderTexture);
        }
        
        public void addWind(WindInfo info) {
            mWindList.Add(info);
        }

        public void update()
        {
            // A render texture's contents can be lost, so it is recreated when needed before
            // drawing.
            if (mRenderTexture.IsCreated() == false) {
                mRenderTexture.Create();
            }
            RenderTexture.active = mRenderTexture;
            GL.PushMatrix();
            // Uses the pixel coordinates of the camera's screen with y growing downward, mapped
            // onto the whole 256x256 target, so the screen is scaled down to the texture.
            GL.LoadPixelMatrix(0.0f, (float)RootSystem.Camera.pixelWidth, (float)RootSystem.Camera.pixelHeight, 0.0f);
            // Stretching the 1x1 neutral texture over the whole area clears the previous frame's
            // wind.
            Graphics.DrawTexture(new Rect(0.0f, 0.0f, (float)RootSystem.Camera.pixelWidth, (float)RootSystem.Camera.pixelHeight), mDefaultValue);
            foreach (var wind_info in mWindList) {
                Vector2 draw_pos = RootSystem.Camera.WorldToScreenPoint(wind_info.Pos);
                // Flips the screen point's y to match the downward y of the pixel matrix.
                draw_pos.y = RootSystem.Camera.pixelHeight - draw_pos.y;
                switch (wind_info.Type) {
                    case WindInfo.TypeId.cCircle:
                        {
                            // Centres the circle on the source; Size is in screen pixels.
                            draw_pos = draw_pos - wind_info.Size * 0.5f;
                            // Power is passed as the tint alpha, and the texture's own colour
                            // carries the outward direction.
                            mMaterial.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, wind_info.Power));
                            Graphics.DrawTexture(new Rect(draw_pos, wind_info.Size), mEmissionCircleWind, mMaterial);
                        }
                        break;
                    case WindInfo.TypeId.cDirectionalCircle:
                        {
                            draw_pos = draw_pos - wind_info.Size * 0.5f;
                            // Direction is passed as the red and green of the tint, so
                            // getWindVector reads it back as (value - 0.5) * 2.
                            mMaterial.SetColor("_Color", new Color(wind_info.Direction.x, wind_info.Direction.y, 0.0f, wind_info.Power));
                            Graphics.DrawTexture(new Rect(draw_pos, wind_info.Size), mWhiteCircleWind, mMaterial);
                        }
                        break;
                }
            }
            GL.PopMatrix();

            // Copies the active render texture into mWindValue on the CPU, so this has to run
            // before the active target is reset.
            mWindValue.ReadPixels(new Rect(0.0f, 0.0f, mRenderTexture.width, mRenderTexture.height), 0, 0);
            mWindValue.Apply();
            RenderTexture.active = null;
            // Each source is drawn for one frame only.
            mWindList.Clear();
        }
        Vector2 getTexcoord_(Vector3 game_pos) {
            Vector3 pos = RootSystem.Camera.WorldToScreenPoint(game_pos);
            // Normalises the screen point to 0..1 over the camera's pixel size; z is dropped on
            // return.
            pos.x /= (float)RootSystem.Camera.pixelWidth;
            pos.y /= (float)RootSystem.Camera.pixelHeight;
            return pos;
        }

        public Vector2 getWindVector(Vector3 pos)
        {
            Vector2 texcoord = getTexcoord_(pos);
            // The centre of a 1920x1080 screen gives texcoord (0.5, 0.5) and texel (128, 128).
            Vector2 renderPos = new Vector2(texcoord.x * mRenderTexture.width, texcoord.y * mRenderTexture.height);
            Color value = mWindValue.GetPixel((int)renderPos.x, (int)renderPos.y);
            // Decodes red and green from 0..1 to -1..1 and scales by alpha: r = 1, g = 0.5, a =
            // 0.5 gives (0.5, 0).
            return ((new Vector2(value.r, value.g) - new Vector2(0.5f, 0.5f)) * 2.0f) * value.a;
        }

        Texture2D mEmissionCircleWind;
        Texture2D mWhiteCircleWind;
        Texture2D mDefaultValue;
        Texture2D mWindValue;
        Material mMaterial;
    }
}
