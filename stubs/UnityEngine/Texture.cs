// Stand-in for the Unity engine: textures with real pixels, render textures, GL pixel matrix and Graphics.DrawTexture.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12,
		RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20,
	}
	public enum RenderTextureFormat
	{
		ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7,
		ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16,
	}
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	// pixels are kept row by row, row 0 at the bottom like Unity
	public class Texture : Object
	{
		internal Color[] mPixels = new Color[0];
		internal int mWidth, mHeight;
		internal bool mClamp = true;    // 8-bit formats keep 0..1 only

		public virtual int width => mWidth;
		public virtual int height => mHeight;
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public Vector2 texelSize => new Vector2(1f / mWidth, 1f / mHeight);

		internal void resize_(int w, int h)
		{
			mWidth = Math.Max(0, w); mHeight = Math.Max(0, h);
			mPixels = new Color[mWidth * mHeight];
		}
		internal static float sat_(float v) => v > 0f ? (v < 1f ? v : 1f) : 0f;
		internal static Color sat_(Color c) => new Color(sat_(c.r), sat_(c.g), sat_(c.b), sat_(c.a));
	}

	public sealed class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// mipChain is ignored in this stub, so only one level of pixels is ever kept. Unity
		/// allocates a full mip chain when mipChain is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			resize_(width, height);
			format = textureFormat;
			mClamp = textureFormat < TextureFormat.RHalf || textureFormat > TextureFormat.RGBAFloat;
		}
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

		// coordinates outside the texture wrap around (Unity's default Repeat)
		int index_(int x, int y) => ((y % mHeight + mHeight) % mHeight) * mWidth + (x % mWidth + mWidth) % mWidth;
		public Color GetPixel(int x, int y) => mPixels.Length == 0 ? Color.clear : mPixels[index_(x, y)];
		public void SetPixel(int x, int y, Color color) { if (mPixels.Length > 0) mPixels[index_(x, y)] = mClamp ? sat_(color) : color; }
		public Color[] GetPixels() => (Color[])mPixels.Clone();
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var res = new Color[Math.Max(0, blockWidth * blockHeight)];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) res[j * blockWidth + i] = GetPixel(x + i, y + j);
			return res;
		}
		public void SetPixels(Color[] colors) { for (int i = 0; i < mPixels.Length && i < colors.Length; i++) mPixels[i] = mClamp ? sat_(colors[i]) : colors[i]; }
		/// <summary>
		/// Apply does nothing in this stub, because drawing reads the pixel array directly. In
		/// Unity, pixel changes reach the GPU only after Apply.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		// copies from RenderTexture.active; source rect in its pixels, y up
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			var rt = RenderTexture.active;
			// With no active render texture, this stub copies nothing. Unity reads from the screen
			// in that case.
			if ((object)rt == null) return;
			int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
			int i0 = Math.Max(0, Math.Max(-sx, -destX)), i1 = Math.Min(w, Math.Min(rt.mWidth - sx, mWidth - destX));
			if (i0 >= i1) return;
			for (int j = 0; j < h; j++) {
				int ry = sy + j, ty = destY + j;
				if (ry < 0 || ry >= rt.mHeight || ty < 0 || ty >= mHeight) continue;
				Array.Copy(rt.mPixels, ry * rt.mWidth + sx + i0, mPixels, ty * mWidth + destX + i0, i1 - i0);
			}
		}

		// decodes PNG (or JPG) bytes; the image's top row becomes the highest y
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			try {
				using (var ms = new MemoryStream(data))
				using (var bmp = new Bitmap(ms)) {
					int w = bmp.Width, h = bmp.Height;
					var buf = new int[w * h];
					var bd = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
					for (int row = 0; row < h; row++) Marshal.Copy(bd.Scan0 + row * bd.Stride, buf, row * w, w);
					bmp.UnlockBits(bd);
					resize_(w, h);
					format = TextureFormat.RGBA32;
					mClamp = true;
					for (int row = 0; row < h; row++)
						for (int x = 0; x < w; x++) {
							int v = buf[row * w + x];
							mPixels[(h - 1 - row) * w + x] = new Color(((v >> 16) & 255) / 255f, ((v >> 8) & 255) / 255f, (v & 255) / 255f, ((v >> 24) & 255) / 255f);
						}
				}
				return true;
			} catch (Exception) {
				return false;
			}
		}

		public byte[] EncodeToPNG()
		{
			int w = Math.Max(1, mWidth), h = Math.Max(1, mHeight);
			var buf = new int[w * h];
			for (int row = 0; row < mHeight; row++)
				for (int x = 0; x < mWidth; x++) {
					Color c = sat_(mPixels[(mHeight - 1 - row) * mWidth + x]);
					buf[row * w + x] = ((int)(c.a * 255f + 0.5f) << 24) | ((int)(c.r * 255f + 0.5f) << 16) | ((int)(c.g * 255f + 0.5f) << 8) | (int)(c.b * 255f + 0.5f);
				}
			using (var bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb))
			using (var ms = new MemoryStream()) {
				var bd = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
				for (int row = 0; row < h; row++) Marshal.Copy(buf, row * w, bd.Scan0 + row * bd.Stride, w);
				bmp.UnlockBits(bd);
				bmp.Save(ms, ImageFormat.Png);
				return ms.ToArray();
			}
		}
	}

	public class RenderTexture : Texture
	{
		static RenderTexture sActive;
		bool mCreated;

		public static RenderTexture active {
			get => sActive;
			set { sActive = value; if ((object)value != null) value.mCreated = true; }
		}
		public int depth { get; set; }
		public RenderTextureFormat format { get; private set; }

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			resize_(width, height);
			this.depth = depth;
			this.format = format;
			mClamp = format != RenderTextureFormat.ARGBHalf && format != RenderTextureFormat.ARGBFloat && format != RenderTextureFormat.DefaultHDR
				&& format != RenderTextureFormat.RGFloat && format != RenderTextureFormat.RGHalf && format != RenderTextureFormat.RFloat && format != RenderTextureFormat.RHalf;
		}
		public bool IsCreated() => mCreated;
		public bool Create() { mCreated = true; return true; }
		public void Release() { mCreated = false; Array.Clear(mPixels, 0, mPixels.Length); }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }    // in pixels, like Unity's
		public float pixelsPerUnit { get; private set; }

		Sprite() { }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> sFound = new Dictionary<string, Shader>();
		Shader() { }
		public static Shader Find(string name)
		{
			if (name == null) return null;
			// Any non-null name yields a shader here, and the same instance is returned for the
			// same name. Unity returns null for a shader it cannot find.
			if (!sFound.TryGetValue(name, out var s)) sFound[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector4> mVectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();

		public Shader shader { get; set; }
		public Material(Shader shader)
		{
			this.shader = shader;
			mVectors["_Color"] = Color.white;
		}
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (var kv in source.mVectors) mVectors[kv.Key] = kv.Value;
			foreach (var kv in source.mFloats) mFloats[kv.Key] = kv.Value;
			foreach (var kv in source.mTextures) mTextures[kv.Key] = kv.Value;
		}
		internal override Object copy_() => new Material(this);

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		/// <summary>
		/// In this stub, only properties that were set count, plus the _Color that the Shader
		/// constructor sets. Unity answers from the properties the shader declares.
		/// </summary>
		public bool HasProperty(string name) => mVectors.ContainsKey(name) || mFloats.ContainsKey(name) || mTextures.ContainsKey(name);
		public void SetColor(string name, Color value) { mVectors[name] = value; }
		public Color GetColor(string name) => mVectors.TryGetValue(name, out var v) ? (Color)v : default(Color);
		public void SetVector(string name, Vector4 value) { mVectors[name] = value; }
		public Vector4 GetVector(string name) => mVectors.TryGetValue(name, out var v) ? v : default(Vector4);
		public void SetFloat(string name, float value) { mFloats[name] = value; }
		public float GetFloat(string name) => mFloats.TryGetValue(name, out var v) ? v : 0f;
		public void SetInt(string name, int value) { mFloats[name] = value; }
		public int GetInt(string name) => (int)GetFloat(name);
		public void SetTexture(string name, Texture value) { mTextures[name] = value; }
		public Texture GetTexture(string name) => mTextures.TryGetValue(name, out var v) ? v : null;
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; set; }
		public int vertexCount => vertices.Length;
	}

	public static class GL
	{
		struct Matrix { public bool set; public float left, right, bottom, top; }
		static Matrix sCur;
		static readonly Stack<Matrix> sStack = new Stack<Matrix>();

		public static void PushMatrix() { sStack.Push(sCur); }
		public static void PopMatrix() { if (sStack.Count > 0) sCur = sStack.Pop(); }
		public static void LoadPixelMatrix() { LoadPixelMatrix(0, Screen.width, 0, Screen.height); }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top)
		{
			sCur = new Matrix { set = true, left = left, right = right, bottom = bottom, top = top };
		}
		// without a pixel matrix the render texture's own pixels are used
		internal static void map_(RenderTexture rt, out float left, out float right, out float bottom, out float top)
		{
			if (sCur.set) { left = sCur.left; right = sCur.right; bottom = sCur.bottom; top = sCur.top; }
			else { left = 0; right = rt.mWidth; bottom = 0; top = rt.mHeight; }
		}
		internal static void reset_() { sCur = default(Matrix); sStack.Clear(); }
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture) { DrawTexture(screenRect, texture, null); }

		// alpha-blends the texture, tinted by the material's _Color, into RenderTexture.active
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat)
		{
			var rt = RenderTexture.active;
			if ((object)rt == null || (object)texture == null || texture.mPixels.Length == 0 || rt.mPixels.Length == 0) return;
			GL.map_(rt, out float l, out float r, out float b, out float t);
			int W = rt.mWidth, H = rt.mHeight, tw = texture.mWidth, th = texture.mHeight;
			float x0 = (screenRect.xMin - l) / (r - l) * W, x1 = (screenRect.xMax - l) / (r - l) * W;
			float y0 = (screenRect.yMin - b) / (t - b) * H, y1 = (screenRect.yMax - b) / (t - b) * H;
			if (x0 > x1) { float s = x0; x0 = x1; x1 = s; }
			if (y0 > y1) { float s = y0; y0 = y1; y1 = s; }    // the texture's bottom row goes to the lower edge
			int i0 = Math.Max(0, (int)Math.Ceiling(x0 - 0.5f)), i1 = Math.Min(W - 1, (int)Math.Ceiling(x1 - 0.5f) - 1);
			int j0 = Math.Max(0, (int)Math.Ceiling(y0 - 0.5f)), j1 = Math.Min(H - 1, (int)Math.Ceiling(y1 - 0.5f) - 1);
			if (i0 > i1 || j0 > j1) return;
			// The material's shader is never run in this stub; only its _Color tints the texture.
			// Unity renders the quad with the material.
			Color tint = (object)mat == null ? Color.white : mat.GetColor("_Color");
			var tx = new int[i1 - i0 + 1];
			// In this stub, each column takes the nearest texel whatever filterMode says. Unity
			// filters by the texture's filter mode.
			for (int i = i0; i <= i1; i++) tx[i - i0] = Mathf.Clamp((int)((i + 0.5f - x0) / (x1 - x0) * tw), 0, tw - 1);
			Color[] src = texture.mPixels, dst = rt.mPixels;
			bool clamp = rt.mClamp;
			for (int j = j0; j <= j1; j++) {
				int srow = Mathf.Clamp((int)((j + 0.5f - y0) / (y1 - y0) * th), 0, th - 1) * tw, drow = j * W;
				for (int i = i0; i <= i1; i++) {
					Color s = src[srow + tx[i - i0]];
					float sr = s.r * tint.r, sg = s.g * tint.g, sb = s.b * tint.b, sa = s.a * tint.a;
					if (clamp) { sr = Texture.sat_(sr); sg = Texture.sat_(sg); sb = Texture.sat_(sb); sa = Texture.sat_(sa); }
					float ia = 1f - sa;
					int k = drow + i;
					dst[k] = new Color(sr * sa + dst[k].r * ia, sg * sa + dst[k].g * ia, sb * sa + dst[k].b * ia, sa * sa + dst[k].a * ia);
				}
			}
		}
	}
}
