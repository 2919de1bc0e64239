/*
 * Draws one textured quad built as an 8x8 grid of cells over the square from -0.5 to 0.5, with UVs
 * spanning the whole texture. Start builds the mesh once. Each LateUpdate, after DrawObject has
 * set the transform, scales it by the current image's pixel size. It then pushes sorting order,
 * texture, colour and four per-corner vertex offsets into the renderer's material. The texture
 * offset is sent only after loadImage, setTexture or setCenter marks it dirty, and nothing is
 * pushed while no texture is set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Object
{
    /**
     * メッシュ化されたゲームオブジェクトが継承する基底クラス
     */

    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    public class MeshObject : DrawObject
    {
        protected Graphic.AnimTexture mTexture;

        /// <summary>
        /// Per-corner vertex offsets for the shader, zero by default; subclasses set them, and
        /// LateUpdate sends them every frame.
        /// </summary>
        protected Vector2 VtxOffsetLT = new Vector2(0.0f, 0.0f);
        protected Vector2 VtxOffsetRT = new Vector2(0.0f, 0.0f);
        protected Vector2 VtxOffsetLB = new Vector2(0.0f, 0.0f);
        protected Vector2 VtxOffsetRB = new Vector2(0.0f, 0.0f);

        // 基本メッシュ？
        protected Mesh mMesh;
        protected MeshRenderer mMeshRenderer;
        protected MeshFilter mMeshFilter;

        /// <summary>
        /// Set whenever the texture or its center changes; cleared once LateUpdate has sent the
        /// texture offset.
        /// </summary>
        private bool mIsDirty;

        //------
        public override void Start()
        {
            base.Start();

            mMesh = new Mesh();

            //VertexがArrayであることを留意
            List<Vector3> vertices = new List<Vector3>();

            //1ポリゴンあたり{-0.5～0.5}範囲をマッピングしたい。（{-1～1}ではない）
            for (int gridY = 0; gridY < 8; gridY++)
            {
                for (int gridX = 0; gridX < 8; gridX++)
                {
                    // Cell origins run from -0.5 to 0.375 in steps of 0.125, so the last cell's
                    // far edge lands on 0.5. Each cell gets four vertices of its own, top-left,
                    // bottom-left, top-right, bottom-right, 256 in all.
                    float x = -0.5f + 0.125f * gridX;
                    float y = 0.5f - 0.125f * gridY;

                    vertices.Add(new Vector3(x, y));
                    vertices.Add(new Vector3(x, y - 0.125f));
                    vertices.Add(new Vector3(x + 0.125f, y));
                    vertices.Add(new Vector3(x + 0.125f, y - 0.125f));

                }
            }

            mMesh.vertices = vertices.ToArray();

            // ポリゴンを作る
            {
                var triangles = new List<int>();

                // Cell n starts at vertex 4n because the vertex loop added four per cell in the
                // same row-major order; the two loops must stay in step.
                int startVtxIndex = 0;
                // Trianglesに 8x8マス * 2ポリゴン * 1ポリゴン3頂点スタートとなる頂点indexを指定
                for (int gridY = 0; gridY < 8; gridY++)
                {
                    for (int gridX = 0; gridX < 8; gridX++)
                    {
                        // Two triangles per cell: top-left, bottom-left, top-right, then
                        // top-right, bottom-left, bottom-right, 384 indices in all.
                        triangles.Add(startVtxIndex + 0);
                        triangles.Add(startVtxIndex + 1);
                        triangles.Add(startVtxIndex + 2);

                        triangles.Add(startVtxIndex + 2);
                        triangles.Add(startVtxIndex + 1);
                        triangles.Add(startVtxIndex + 3);
                        startVtxIndex += 4;
                    }
                }

                mMesh.triangles = triangles.ToArray();
            }

            // テクスチャのuv
            {
                var uv = new List<Vector2>();

                for (int gridY = 0; gridY < 8; gridY++)
                {
                    for (int gridX = 0; gridX < 8; gridX++)
                    {
                        // UVs follow the vertex order exactly, with v running from 1 at the top
                        // row down to 0, so each vertex maps to the matching spot on the texture.
                        float x = 0 + 0.125f * gridX;
                        float y = 1.0f - 0.125f * gridY;
                        uv.Add(new Vector3(x, y));
                        uv.Add(new Vector3(x, y - 0.125f));
                        uv.Add(new Vector3(x + 0.125f, y));
                        uv.Add(new Vector3(x + 0.125f, y - 0.125f));
                    }
                }

                mMesh.uv = uv.ToArray();
            }

            // 一回メッシュのほうのレンダラをつかんで
            mMeshRenderer = GetComponent<MeshRenderer>();
            mMeshFilter = GetComponent<MeshFilter>();
            // 作ったメッシュを突っ込む
            mMeshFilter.sharedMesh = mMesh;

            // Frustum Culling（表示領域外）によってレンダリングされないかどうか
            mMesh.bounds = new Bounds(Vector3.zero, new Vector3(float.MaxValue, float.MaxValue));

        }

        //--------
        public override void LateUpdate()
        {
            base.LateUpdate();

            if (mTexture != null)
            {
                var image = mTexture.getImage(DrawIndex);
                // テクスチャの大きさによって頂点の大きさが変わる演出（つまり仕組み）に必要
                Vector3 scale = transform.localScale;
                scale.x *= image.width;
                scale.y *= image.height;
                transform.localScale = scale;

                // 描画する画像を差し替える
                mMeshRenderer.sortingOrder = DrawOrder;
                // Renderer.material gives this renderer its own material instance, so these
                // per-object settings do not reach others sharing the original material.
                mMeshRenderer.material.mainTexture = image;

                // 4つの頂点の座標を設定して適応
                mMeshRenderer.material.SetVector("_VtxOffsetX", new Vector4(VtxOffsetLT.x, VtxOffsetRT.x, VtxOffsetLB.x, VtxOffsetRB.x));
                mMeshRenderer.material.SetVector("_VtxOffsetY", new Vector4(VtxOffsetLT.y, VtxOffsetRT.y, VtxOffsetLB.y, VtxOffsetRB.y));

                // 色
                mMeshRenderer.material.color = DrawColor;

                if (mIsDirty)
                {
                    Vector2 offset = mTexture.getOffset();
                    mMeshRenderer.material.SetFloat("_OffsetX", offset.x);
                    mMeshRenderer.material.SetFloat("_OffsetY", offset.y);
                    mIsDirty = false;
                }
            }
        }

        //--------------------------------
        // 画像読み込みと設定
        public virtual void loadImage(string path, int num, Vector2 center)
        {
            mTexture = new Graphic.AnimTexture(path, num, center);
            mIsDirty = true;
        }

        //--------------------------------
        // とりあえずいじるように
        public void setTexture(Graphic.AnimTexture texture)
        {
            mTexture = texture;
            mIsDirty = true;
        }

        //--------------------------------
        public Graphic.AnimTexture getTexture()
        {
            return mTexture;
        }

        //--------------------------------
        public void setCenter(Vector2 center)
        {
            // A texture must be set first; with none, getTexture returns null and this throws, as
            // does getCenter.
            getTexture().Center = center;
            mIsDirty = true;
        }

        //--------------------------------
        public Vector2 getCenter()
        {
            return getTexture().Center;
        }
    }
}
