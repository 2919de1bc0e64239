using UnityEngine;

namespace MelbeFen.Graphic
{
    /// <summary>
    /// Screen fade: a 1x1 white sprite stretched over the screen in front of the camera, drawn in
    /// Color with alpha Alpha. Each frame Alpha moves by AlphaDiff within 0..AlphaMax.
    /// Made once by RootSystem.
    /// </summary>
    public class Fader : MonoBehaviour
    {
        public static Fader instance;

        public Color Color = Color.black;
        public float Alpha = 0.0f;
        public float AlphaMax = 1.0f;
        public float AlphaDiff = 0.0f;

        private SpriteRenderer mRenderer;

        void Awake()
        {
            instance = this;

            Texture2D tex = new Texture2D(1, 1);
            tex.SetPixel(0, 0, Color.white);
            tex.Apply();
            tex.name = "Fader";
            mRenderer = gameObject.AddComponent<SpriteRenderer>();
            mRenderer.sprite = Sprite.Create(tex, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 1.0f);
            mRenderer.sprite.name = "Fader";
            mRenderer.sortingOrder = short.MaxValue;   // 最前面
        }

        //--------------------------------
        // 更新
        void Update()
        {
            // Clamping lands exactly on AlphaMax, which Root waits for.
            Alpha = Mathf.Clamp(Alpha + AlphaDiff, 0.0f, AlphaMax);
        }

        //--------------------------------
        // カメラの前で画面を覆う (カメラは Update で動くので LateUpdate)
        void LateUpdate()
        {
            Camera camera = RootSystem.Camera;
            transform.position = camera.transform.position + Vector3.forward;
            transform.localScale = new Vector3(camera.pixelWidth, camera.pixelHeight, 1.0f);

            Color color = Color;
            color.a = Alpha;
            mRenderer.color = color;
        }
    }
}
