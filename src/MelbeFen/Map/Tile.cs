/*
 * Tiles are textured quads on the map that can hang off a parent tile, sway in the wind and shift
 * with the camera. Each frame LateUpdate places the tile: it brings its parent up to date first,
 * then takes its position and angle from the stored distance, direction and angle difference. Next
 * it feeds sampled wind into four per-corner spring states (WindPower), which give vertex offsets
 * and an extra rotation, and then applies a camera scroll offset. loadData and saveData use one
 * fixed-point binary layout that must stay field-for-field identical, and loadPostProcess must run
 * after every tile is loaded to turn the stored parent index into a reference. getParam and
 * setParam expose the tunable values by string name.
 */
using MelbeFen.Basis;
using MelbeFen.Object;
using MelbeFen.ToolBase;
using UnityEngine;

//------------------------------------------------------------------------
// namespace
//------------------------------------------------------------------------
namespace MelbeFen.Map
{
    public class Tile : MeshObject
    {
        /// <summary>
        /// Spring-damper state for one tile corner, in two parts: a 2D offset driven directly by
        /// wind, and a scalar rotation driven by the wind's component across the corner's arm. add
        /// only pushes the speeds; updateOffset and updateRotate must then be called to move the
        /// values.
        /// </summary>
        public class WindPower
        {
            public Vector2 Offset { get { return mOffset; } }
            public float OffsetRate { get; set; }
            public float OffsetRestore { get; set; } = 0.1f;
            public float OffsetFriction { get; set; } = 0.9f;
            public float OffsetRandom { get; set; }
            public float OffsetAnimSpeed { get; set; } = 1f;
            /// <summary>
            /// Live motion state. paramCopy does not copy it, so a copied tile starts at rest.
            /// </summary>
            Vector2 mOffsetSpeed = Vector2.zero;
            Vector2 mOffset = Vector2.zero;

            public float Rotate { get { return mRotate; } }

            public float RotateRate { get; set; }
            public float RotateRestore { get; set; } = 0.1f;
            public float RotateFriction { get; set; } = 0.9f;
            public float RotateRandom { get; set; }
            public float RotateAnimSpeed { get; set; } = 1f;
            float mRotateSpeed;
            float mRotate;

            public Vector2 ToCenter { get; set; } = Vector2.zero;

            /// <summary>
            /// Each call adds to the speeds and leaves the positions alone. The gain is the Rate
            /// plus a uniform random value in [-Random, Random], drawn separately for offset and
            /// rotation. With Random at 0 the range collapses to exactly the Rate.
            /// </summary>
            public void add(Vector2 wind_vec, Vector2 to_point)
            {
                // 風を受けた力ベクトルの計算
                this.mOffsetSpeed += wind_vec * (this.OffsetRate + Random.Range(-OffsetRandom, OffsetRandom));

                // 風の回転力の計算
                Vector2 v = Vector2.zero;
                // (to_point.y, -to_point.x) is to_point turned a quarter turn. A zero to_point
                // normalizes to zero, so that corner gets no rotation push.
                v.x = to_point.y;
                v.y = -to_point.x;
                v.Normalize();
                // Example: to_point (1,0) gives v (0,-1) and -v (0,1). Wind (0,0.5) gives do_val
                // 0.5, and with RotateRate 0.2 and no random the rotate speed grows by 100 × 0.5 ×
                // 0.2 = 10.
                float do_val = Math.dotProduct(wind_vec, -v);   // 風と直行ベクトルとの内積
                this.mRotateSpeed += 100 * do_val * (RotateRate + Random.Range(-RotateRandom, RotateRandom));
            }

            /// <summary>
            /// Semi-implicit spring step: pull the speed back toward zero offset, damp it, then
            /// move. Example with offset (1,0), speed zero, restore 0.1 and friction 0.9: the speed
            /// becomes -0.1 and then -0.09, and the offset becomes (0.91,0).
            /// </summary>
            public void updateOffset()
            {
                // With a rate of zero or less the offset is frozen at its current value, not
                // relaxed toward zero.
                if (OffsetRate <= 0) return;
                this.mOffsetSpeed -= this.mOffset * this.OffsetRestore;
                this.mOffsetSpeed *= this.OffsetFriction;
                this.mOffset += this.mOffsetSpeed;
            }
            /// <summary>
            /// Same step as updateOffset on the scalar rotation. A restore of 0 removes the pull
            /// back to rest, and a friction of 1 or more keeps the speed from decaying.
            /// </summary>
            public void updateRotate()
            {
                if (RotateRate <= 0) return;
                this.mRotateSpeed -= this.mRotate * this.RotateRestore;
                this.mRotateSpeed *= this.RotateFriction;
                this.mRotate += this.mRotateSpeed;
            }
        }
        /// <summary>
        /// Untyped carrier for getParam and setParam. Only the field that matches the parameter's
        /// kind is read or filled, and the others keep their defaults.
        /// </summary>
        public class ParamObj
        {
            public int IntValue { get; set; }
            public float FloatValue { get; set; }
            public bool BoolValue { get; set; }
            public Vector2 Vector2Value { get; set; } = Vector2.zero;
        }

        /// <summary>
        /// Stored as a single unsigned byte by saveData and read back by a cast in loadData. cNum
        /// marks the count and is not a mode.
        /// </summary>
        private enum DrawMode
        {
            cNormal,
            cAdd,

            cNum
        }
        /// <summary>
        /// Indexes WindInfo. The order TL, TR, BL, BR fixes the save layout and the _0 to _3
        /// suffixes in getParam, so reordering it changes both. cNum (4) is the array size and loop
        /// bound.
        /// </summary>
        private enum CornerId
        {
            cTL,
            cTR,
            cBL,
            cBR,

            cNum
        }

        //------------------------------------------------------------------------
        // 定数
        //------------------------------------------------------------------------
        const float cPrecision = 10000.0f;
        /// <summary>
        /// Fixed-point scales: cPrecision for four-byte fields and this one for two-byte fields.
        /// With cLowPrecision a friction of 0.9 is stored as 900 and read back as 0.9, and digits
        /// beyond three decimals are lost.
        /// </summary>
        const float cLowPrecision = 1000.0f;

        /// <summary>
        /// Offset that separates a layer number from DrawOrder. Layer 0 and all positive layers map
        /// above it and negative layers below its negative, so every layer sits at least this far
        /// from zero.
        /// </summary>
        public const int cTileLayerBase = 10000;
        /// <summary>
        /// Shared by every tile. Each first Start lowers it by 0.0001 and uses it as z, so
        /// later-started tiles get smaller z: 0.9999, then 0.9998, and so on. Nothing shown resets
        /// it.
        /// </summary>
        static float sCreateOrder = 1;

        //------------------------------------------------------------------------
        // メンバ変数
        //------------------------------------------------------------------------
        float mWindRotate = 0.0f;

        Tile mParent = null;    // 親の参照
        float mParentDis = 0.0f;// 親との距離
        float mParentDir = 0.0f;// 親から見た回転値
        float mParentAngle = 0; // 親との回転値の差

        /// <summary>
        /// Hash of the image path. It is the key TileMgr uses to find this tile's sprite index for
        /// saving and copying.
        /// </summary>
        byte[] mPathHash;

        // タイル専用 移動関係パラメータ
        Vector3 mScrollOffset = Vector3.zero;   // スクロール詫び値
        /// <summary>
        /// The fraction of camera movement the tile follows. The default (1,1) gives no scroll
        /// offset. With camera x at 100 and ScrollAmount.x at 0.5, the tile is drawn 50 further
        /// along x, and 0 keeps it fixed relative to the camera.
        /// </summary>
        public Vector2 ScrollAmount { get; set; } = Vector2.one;
        /// <summary>
        /// Position of the parent in TileMgr's tile list, or -1 for none. It is what gets saved,
        /// because a reference cannot be written to the file.
        /// </summary>
        int mParentIndex = -1;

        /// <summary>
        /// One WindPower per CornerId, filled by the constructor. Code that replaces this array
        /// must keep four non-null entries, because LateUpdate, paramCopy, the load and save
        /// methods and getParam index it without checks.
        /// </summary>
        public WindPower[] WindInfo { get; set; } = new WindPower[(int)CornerId.cNum];

        /// <summary>
        /// These three, together with mDrawMode, are only loaded, saved and copied within this
        /// class.
        /// </summary>
        Vector3 mTileSpeed = Vector3.zero;
        float mElastic;     // マップ移動する際のバネ的な遅れ
        DrawMode mDrawMode = DrawMode.cNormal;

        //------------------------------------------------------------------------
        // プロパティ
        //------------------------------------------------------------------------
        public Tile Parent
        {
            get
            {
                return mParent;
            }

            // Setting a parent records the current distance, direction and angle difference
            // relative to it, so the tile keeps its present pose and then follows that parent from
            // LateUpdate. Setting a tile as its own parent, or as a parent of one of its own
            // parents, is ignored.
            set
            {
                // イレコチェック
                for (Tile t = value; t != null; t = t.mParent) if (this == t) return;
                // Clearing zeroes the relation and sets the index to -1, so saveData writes the
                // no-parent flag.
                if (value == null)
                {
                    mParentDis = 0.0f;
                    mParentDir = 0.0f;
                    mParentAngle = 0.0f;
                    mParent = value;
                    mParentIndex = -1;
                    return;
                }
                mParent = value;
                Vector2 pos = new Vector2(Position.x, Position.y);
                Vector2 ppos = new Vector2(value.Position.x, value.Position.y);
                mParentDis = (ppos - pos).magnitude;
                // The direction is kept relative to the parent's DrawAngle. LateUpdate adds the
                // parent's current angle back, so when the parent turns, the child orbits it at
                // mParentDis.
                mParentDir = Math.point_direction(ppos, pos) - value.DrawAngle;
                mParentAngle = DrawAngle - value.DrawAngle;

                // Taken now from TileMgr's list, so it is only right while that list keeps the
                // same order up to saving.
                mParentIndex = MapMgr.instance.TileMgr.getTileIndex(mParent);
            }
        }
        /// <summary>
        /// Walks up to the topmost ancestor. If the walk comes back to this tile, the loop is
        /// broken by detaching this tile, and the tile itself is returned.
        /// </summary>
        public Tile Root
        {
            get
            {
                // 親が誰もいなければ、自分自身を返す
                if (Parent == null) return this;

                // イレコチェック
                Tile obj = Parent;
                // ptr remembers the last tile that had a parent, so when obj becomes null, ptr is
                // the root.
                do
                {
                    Tile ptr = obj;
                    obj = obj.Parent;

                    // 親がいないのなら返す
                    if (obj == null) return ptr;
                }
                while (obj != this);

                // イレコになっていました
                LogWindow.AddLog("Tile", "親子関係の循環を検知したため回避します");
                // Goes through the setter, whose null branch also resets the distance, direction,
                // angle and index.
                Parent = null;

                // とりあえず自分を返す
                return this;
            }
        }

        /// <summary>
        /// 風に与える揺れを適用するか
        /// </summary>
        public bool IsApplyLocalWind { get; set; } = false;
        public bool IsApplyGlobalWind { get; set; } = false;
        //------------------------------------------------------------------------
        // メソッド
        //------------------------------------------------------------------------
        public static GameObject Create()
        {
            // Each call makes a new GameObject from the cached tile prefab. The caller receives
            // the GameObject, not the Tile component.
            return GameObject.Instantiate(PrefabCache.load("MelbeFen/Prefabs/Tile"));
        }

        /// <summary>
        /// Turns this tile into a copy of src_tile: texture through the source's path hash,
        /// transform values, parent link, wind tuning, and the stored speed, elasticity and draw
        /// mode. Position is copied whole, including z.
        /// </summary>
        public void paramCopy(Tile src_tile)
        {
            // Resolves the sprite through TileMgr instead of sharing the source's texture object,
            // so this tile holds the hash and texture of the registered sprite entry.
            int hash_id = MapMgr.instance.TileMgr.getSpriteIndex(src_tile.mPathHash);
            var info  = MapMgr.instance.TileMgr.getTileSpriteInfo()[hash_id];

            mPathHash = info.getPathHash();
            setTexture(info.getTexture());

            Position = src_tile.Position;
            DrawOrder = src_tile.DrawOrder;
            DrawAngle = src_tile.DrawAngle;
            DrawScale = src_tile.DrawScale;
            ScrollAmount = src_tile.ScrollAmount;

            // Copied straight into the fields, not through the Parent setter, so no cycle check
            // runs and the source's relative distance, direction and angle are kept as they are.
            mParent = src_tile.mParent;
            mParentIndex = src_tile.mParentIndex;
            mParentDis = src_tile.mParentDis;
            mParentDir = src_tile.mParentDir;
            mParentAngle = src_tile.mParentAngle;
            IsApplyLocalWind = src_tile.IsApplyLocalWind;
            IsApplyGlobalWind = src_tile.IsApplyGlobalWind;
            // Only tuning values are copied. Offsets, rotations and their speeds stay as they are
            // on this tile.
            for (int index = 0; index < (int)CornerId.cNum; index++)
            {
                var src_wi = src_tile.WindInfo[index];
                var wi = WindInfo[index];
                wi.OffsetRate = src_wi.OffsetRate;
                wi.OffsetRestore = src_wi.OffsetRestore;
                wi.OffsetFriction = src_wi.OffsetFriction;
                wi.OffsetRandom = src_wi.OffsetRandom;
                wi.OffsetAnimSpeed = src_wi.OffsetAnimSpeed;
                wi.RotateRate = src_wi.RotateRate;
                wi.RotateRestore = src_wi.RotateRestore;
                wi.RotateFriction = src_wi.RotateFriction;
                wi.RotateRandom = src_wi.RotateRandom;
                wi.RotateAnimSpeed = src_wi.RotateAnimSpeed;
            }
            mTileSpeed = src_tile.mTileSpeed;
            mElastic = src_tile.mElastic;
            mDrawMode = src_tile.mDrawMode;
        }

        /// <summary>
        /// Fills every corner slot with a fresh WindPower, using its default restore 0.1, friction
        /// 0.9 and anim speed 1 and rate 0. The default layer 0 gives DrawOrder 10000.
        /// </summary>
        public Tile()
        {
            for(CornerId i = CornerId.cTL; i < CornerId.cNum; i++)
            {
                WindInfo[(int)i] = new WindPower();
            }
            setLayer(0);
        }

        bool mIsInitialized = false;
        /// <summary>
        /// Runs its body once per tile. The parent is started first, so it takes a larger z from
        /// sCreateOrder than its child.
        /// </summary>
        public override void Start()
        {
            if(mIsInitialized) { return; }

            // Unity's object truth test, which is also false for a destroyed parent.
            if (mParent)
            {
                mParent.Start();
            }
            base.Start();

            // Overwrites any z set earlier, including the one loadData assigns.
            sCreateOrder -= 0.0001f;
            Position.z = sCreateOrder;

            mIsInitialized = true;
        }

        bool mIsAlreadyCalc = false;
        /// <summary>
        /// Places the tile for this frame. A child calls its parent's LateUpdate first, so a chain
        /// resolves from the root down whatever order the engine uses.
        /// </summary>
        public override void LateUpdate()
        {
            // Once computed, further calls return at once until resetDone clears the flag. Without
            // that reset the tile stops moving on later frames.
            if(mIsAlreadyCalc) return;
            // 親計算
            if (mParent)
            {
                mParent.LateUpdate();

                // The parent's wind rotation is included, so children swing along with a swaying
                // parent.
                float pangle = mParent.DrawAngle + mParent.mWindRotate;

                Position.x = mParent.Position.x + Math.lengthdir_x(mParentDis, pangle + mParentDir);
                Position.y = mParent.Position.y + Math.lengthdir_y(mParentDis, pangle + mParentDir);

                // The tile's own wind rotation is added on top of the parent's when the rotation is
                // applied below.
                DrawAngle = mParentAngle + pangle;
            }

            // Without a texture there are no corners or size, so the wind steps are skipped.
            // Parenting, rotation and scrolling still apply.
            if (mTexture != null)
            {
                // The wind is scaled by half the inverse texture size, so larger images get
                // smaller pushes. Example: width 200 gives 0.0025, and a wind x of 4 becomes 0.01.
                float x_pow = 0.5f / mTexture.getImage().width;
                float y_pow = 0.5f / mTexture.getImage().height;
                if (IsApplyLocalWind)
                {
                    Vector2 wind_vec = Vector2.zero;
                    Vector2 tile_vec = Vector2.zero;
                    Vector2 center = new Vector2(Position.x, Position.y);

                    // 左上
                    tile_vec = getTL();
                    wind_vec = MapMgr.instance.WindMgr.getWindVector(tile_vec);
                    WindInfo[(int)CornerId.cTL].add(new Vector2(wind_vec.x * x_pow, wind_vec.y * y_pow), tile_vec - center);
                    // 右上
                    tile_vec = getTR();
                    wind_vec = MapMgr.instance.WindMgr.getWindVector(tile_vec);
                    WindInfo[(int)CornerId.cTR].add(new Vector2(wind_vec.x * x_pow, wind_vec.y * y_pow), tile_vec - center);
                    // 左下
                    tile_vec = getBL();
                    wind_vec = MapMgr.instance.WindMgr.getWindVector(tile_vec);
                    WindInfo[(int)CornerId.cBL].add(new Vector2(wind_vec.x * x_pow, wind_vec.y * y_pow), tile_vec - center);
                    // 右下
                    tile_vec = getBR();
                    wind_vec = MapMgr.instance.WindMgr.getWindVector(tile_vec);
                    WindInfo[(int)CornerId.cBR].add(new Vector2(wind_vec.x * x_pow, wind_vec.y * y_pow), tile_vec - center);
                }

                // All four springs step every frame, even with local wind off. Each one still
                // skips itself when its rate is zero or less.
                for (int index = 0; index < (int)CornerId.cNum; index++)
                {
                    WindInfo[index].updateOffset();
                    WindInfo[index].updateRotate();
                }

                // The vertex offsets and wind rotation are only written while local wind is on.
                if (IsApplyLocalWind)
                {
                    this.VtxOffsetLT = WindInfo[(int)CornerId.cTL].Offset;
                    this.VtxOffsetRT = WindInfo[(int)CornerId.cTR].Offset;
                    this.VtxOffsetLB = WindInfo[(int)CornerId.cBL].Offset;
                    this.VtxOffsetRB = WindInfo[(int)CornerId.cBR].Offset;

                    // 回転計算
                    float plus_rotate = 0;
                    float minus_rotate = 0;

                    plus_rotate = Mathf.Max(plus_rotate, WindInfo[(int)CornerId.cTL].Rotate);
                    plus_rotate = Mathf.Max(plus_rotate, WindInfo[(int)CornerId.cTR].Rotate);
                    plus_rotate = Mathf.Max(plus_rotate, WindInfo[(int)CornerId.cBL].Rotate);
                    plus_rotate = Mathf.Max(plus_rotate, WindInfo[(int)CornerId.cBR].Rotate);

                    minus_rotate = Mathf.Min(minus_rotate, WindInfo[(int)CornerId.cTL].Rotate);
                    minus_rotate = Mathf.Min(minus_rotate, WindInfo[(int)CornerId.cTR].Rotate);
                    minus_rotate = Mathf.Min(minus_rotate, WindInfo[(int)CornerId.cBL].Rotate);
                    minus_rotate = Mathf.Min(minus_rotate, WindInfo[(int)CornerId.cBR].Rotate);

                    // The strongest positive swing and the strongest negative swing across the
                    // corners are summed, so opposite swings partly cancel. Example: rotations 3,
                    // -1, 2 and -4 give 3 + (-4) = -1. Rotations 2, 5, 1 and 3 give 5.
                    this.mWindRotate = plus_rotate + minus_rotate;
                }
            }

            // The rotation and position are set after the base call, so the values below are the
            // ones left on the transform.
            base.LateUpdate();

            // 回転適用
            transform.rotation = Quaternion.AngleAxis(DrawAngle + mWindRotate, getRotateReversal() * Vector3.forward);

            // カメラ移動分のスクロール適用
            Vector3 pos = CameraSetting.GetPosition();
            // The offset is computed after the wind step above, so corner positions sampled there
            // use the previous frame's scroll.
            mScrollOffset.x = pos.x * (1.0f - ScrollAmount.x);
            mScrollOffset.y = pos.y * (1.0f - ScrollAmount.y);
            transform.position = Position + mScrollOffset;

            // Setting the flag last means a parent call reached through a child during this same
            // frame returns early.
            mIsAlreadyCalc = true;
        }

        /// <summary>
        /// Lets LateUpdate compute this tile again. Until this runs, LateUpdate returns at once.
        /// </summary>
        public void resetDone()
        {
            mIsAlreadyCalc = false;
        }

        /// <summary>
        /// Gives +1, so the rotation axis is plain Vector3.forward.
        /// </summary>
        protected override float getRotateReversal()
        {
            return 1f;
        }

        //------------------------------------------------------------------------
        // 判定系
        //------------------------------------------------------------------------
        public bool contain(Vector3 pos)
        {
            // Point-in-quad test on the rotated corners, scroll offset included.
            Vector2 tl = getTL();
            Vector2 tr = getTR();
            Vector2 bl = getBL();
            Vector2 br = getBR();

            // Each product is negative when pos lies on the inner side of one edge line. Example
            // with TL (0,10), TR (10,10), BL (0,0), BR (10,0) and pos (5,5): all four products are
            // -50, so the point is inside. A point exactly on an edge gives 0 and counts as
            // outside.
            float tlprod = Math.dotProduct(pos - new Vector3(tl.x, tl.y), tl - bl);
            float trprod = Math.dotProduct(pos - new Vector3(tr.x, tr.y), tr - tl);
            float blprod = Math.dotProduct(pos - new Vector3(bl.x, bl.y), bl - br);
            float brprod = Math.dotProduct(pos - new Vector3(br.x, br.y), br - tr);

            // すべて負の時、画像に含まれている
            if (tlprod < 0 && trprod < 0 && blprod < 0 && brprod < 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Axis-aligned rectangle from the pixel size times DrawScale. Rotation and scroll offset
        /// are ignored and the pivot is not scaled.
        /// </summary>
        public Rect getRect()
        {
            Vector2 tile_scale = new Vector2(getTexture().getImage().width, getTexture().getImage().height);
            Vector2 draw_scale = new Vector2(tile_scale.x * DrawScale.x, tile_scale.y * DrawScale.y);

            // Example: Position (100,50), a 64×32 image, scale (2,1) and pivot (0,0) give x 100, y
            // 50 - 32 = 18, width 128 and height 32.
            return new Rect(new Vector2(Position.x, Position.y) - getTexture().getPivot() - new Vector2(0.0f, draw_scale.y), draw_scale);
        }

        /// <summary>
        /// Corner positions in world space. TL starts from the pivot and centre offset alone. TR
        /// adds the image width to the x term, BL adds the height to the y term, and BR adds both.
        /// The x term is passed along DrawAngle and the y term along DrawAngle - 90, and each is
        /// scaled by DrawScale.
        /// </summary>
        public Vector2 getTL()
        {
            Vector2 uv = getTexture().getImage().texelSize;
            // texelSize is (1/width, 1/height), so the pivot is scaled by the image size before
            // Center is subtracted.
            float ofsx = -getTexture().getPivot().x * uv.x - getTexture().Center.x;
            float ofsy = -getTexture().getPivot().y * uv.y - getTexture().Center.y;

            float x = Position.x + (Math.lengthdir_x(ofsx * DrawScale.x, DrawAngle) + Math.lengthdir_x(ofsy * DrawScale.y, DrawAngle - 90));
            float y = Position.y + (Math.lengthdir_y(ofsx * DrawScale.x, DrawAngle) + Math.lengthdir_y(ofsy * DrawScale.y, DrawAngle - 90));

            // The scroll offset is included, so the corners match where the tile is drawn and not
            // its logical Position.
            return new Vector2(x, y) + new Vector2(mScrollOffset.x, mScrollOffset.y);
        }
        public Vector2 getTR()
        {
            Vector2 uv = getTexture().getImage().texelSize;
            float ofsx = -getTexture().getPivot().x * uv.x - getTexture().Center.x;
            float ofsy = -getTexture().getPivot().y * uv.y - getTexture().Center.y;

            int width = getTexture().getImage().width;

            // The width in pixels is added to the shared x offset, which moves this corner to the
            // far x edge.
            float adjx = width + ofsx;
            float adjy = ofsy;

            float x = Position.x + (Math.lengthdir_x(adjx * DrawScale.x, DrawAngle) + Math.lengthdir_x(adjy * DrawScale.y, DrawAngle - 90));
            float y = Position.y + (Math.lengthdir_y(adjx * DrawScale.x, DrawAngle) + Math.lengthdir_y(adjy * DrawScale.y, DrawAngle - 90));

            return new Vector2(x, y) + new Vector2(mScrollOffset.x, mScrollOffset.y);
        }
        public Vector2 getBL()
        {
            Vector2 uv = getTexture().getImage().texelSize;
            float ofsx = -getTexture().getPivot().x * uv.x - getTexture().Center.x;
            float ofsy = -getTexture().getPivot().y * uv.y - getTexture().Center.y;

            int height = getTexture().getImage().height;

            float adjx = ofsx;
            // The height in pixels is added to the shared y offset, which moves this corner to the
            // far y edge.
            float adjy = height + ofsy;

            float x = Position.x + (Math.lengthdir_x(adjx * DrawScale.x, DrawAngle) + Math.lengthdir_x(adjy * DrawScale.y, DrawAngle - 90));
            float y = Position.y + (Math.lengthdir_y(adjx * DrawScale.x, DrawAngle) + Math.lengthdir_y(adjy * DrawScale.y, DrawAngle - 90));

            return new Vector2(x, y) + new Vector2(mScrollOffset.x, mScrollOffset.y);
        }
        public Vector2 getBR()
        {
            Vector2 uv = getTexture().getImage().texelSize;
            float ofsx = -getTexture().getPivot().x * uv.x - getTexture().Center.x;
            float ofsy = -getTexture().getPivot().y * uv.y - getTexture().Center.y;

            int width = getTexture().getImage().width;
            int height = getTexture().getImage().height;

            // Both the width and the height are added, giving the corner opposite TL.
            float adjx = width + ofsx;
            float adjy = height + ofsy;

            float x = Position.x + (Math.lengthdir_x(adjx * DrawScale.x, DrawAngle) + Math.lengthdir_x(adjy * DrawScale.y, DrawAngle - 90));
            float y = Position.y + (Math.lengthdir_y(adjx * DrawScale.x, DrawAngle) + Math.lengthdir_y(adjy * DrawScale.y, DrawAngle - 90));

            return new Vector2(x, y) + new Vector2(mScrollOffset.x, mScrollOffset.y);
        }

        /// <summary>
        /// Maps a world point to a texel by taking it relative to TL, undoing the transform
        /// rotation and dividing by the scale. Example: 30 units from TL with no rotation and scale
        /// 2 gives pixel 15.
        /// </summary>
        public Color getPointColor(Vector3 pos)
        {
            // 現在の引数の位置から、このタイルの座標系を求める
            Vector3 abs_pos = pos - new Vector3(getTL().x, getTL().y, 0f);  // 絶対座標系
            Vector3 tile_pos = Quaternion.Inverse(transform.rotation) * abs_pos;    // 一番上を(0,0)にしたタイル座標系
            // タイルの座標系に変換
            tile_pos.x /= DrawScale.x;
            tile_pos.y /= DrawScale.y;

            Texture2D tex = getTexture().getImage();
            Vector2 tvec = tile_pos;
            // Floor, not truncation, so -0.5 becomes pixel -1 instead of 0.
            int pix_x = (int)Mathf.Floor(tvec.x);
            int pix_y = (int)Mathf.Floor(tvec.y);

            // Any texel with zero alpha is returned as Color.clear, whatever its colour channels
            // hold.
            if (tex.GetPixel(pix_x, pix_y).a == 0.0f)
            {
                return Color.clear;
            }
            return tex.GetPixel(pix_x, pix_y);
        }

        /// <summary>
        /// Also records the path hash, which getIndex and paramCopy use later to find this image's
        /// sprite entry.
        /// </summary>
        public override void loadImage(string path, int num, Vector2 center)
        {
            base.loadImage(path, num, center);
            mPathHash = Crypt.getHash(path);
        }

        /// <summary>
        /// Reads one tile in exactly the order saveData writes it. Four-byte values are divided by
        /// 10000 and two-byte values by 1000, so a stored 123450 becomes 12.345.
        /// </summary>
        public void loadData(BinaryData data)
        {
            // The first field is the sprite index that saveData writes through getIndex. The
            // texture and path hash come from that entry.
            int hash_id = data.readUnSigned2byte();
            var info = MapMgr.instance.TileMgr.getTileSpriteInfo()[hash_id];
            mPathHash = info.getPathHash();
            setTexture(info.getTexture());

            Position.x = data.readSigned4byte() / cPrecision;
            Position.y = data.readSigned4byte() / cPrecision;
            // A provisional z. Start replaces it with the next create order on its first run.
            Position.z = sCreateOrder;
            setLayer(data.readSigned2byte());

            DrawAngle = data.readSigned4byte() / cPrecision;
            DrawScale.x = data.readSigned4byte() / cPrecision;
            DrawScale.y = data.readSigned4byte() / cPrecision;
            ScrollAmount = new Vector2(data.readSigned2byte() / cLowPrecision, data.readSigned2byte() / cLowPrecision);

            // Only the parent index is read here. The reference is filled in by loadPostProcess,
            // because the parent may come later in the file.
            if(data.readUnSigned1byte() == 1)
            {
                mParentIndex = data.readUnSigned2byte();
                mParentDis = data.readSigned4byte() / cPrecision;
                mParentDir = data.readSigned4byte() / cPrecision;
                mParentAngle = data.readSigned4byte() / cPrecision;
            }
            IsApplyLocalWind = data.readUnSigned1byte() == 1;
            IsApplyGlobalWind = data.readUnSigned1byte() == 1;

            for (CornerId index = 0; index < CornerId.cNum; index++)
            {
                WindPower wp = WindInfo[(int)index];
                // When a rate is zero or less, its four tuning values are absent from the data and
                // the fields keep their previous values.
                wp.OffsetRate = data.readSigned2byte() / cLowPrecision;
                if (wp.OffsetRate > 0 )
                {
                    wp.OffsetRestore = data.readSigned2byte() / cLowPrecision;
                    wp.OffsetFriction = data.readSigned2byte() / cLowPrecision;
                    wp.OffsetRandom = data.readSigned2byte() / cLowPrecision;
                    wp.OffsetAnimSpeed = data.readSigned2byte() / cLowPrecision;
                }
                wp.RotateRate = data.readSigned2byte() / cLowPrecision;
                // The four rotate tuning values are read only when RotateRate is above zero.
                // saveData uses the same test, so both sides must change together or every later
                // field shifts.
                if (wp.RotateRate > 0)
                {
                    wp.RotateRestore = data.readSigned2byte() / cLowPrecision;
                    wp.RotateFriction = data.readSigned2byte() / cLowPrecision;
                    wp.RotateRandom = data.readSigned2byte() / cLowPrecision;
                    wp.RotateAnimSpeed = data.readSigned2byte() / cLowPrecision;
                }
            }

            mTileSpeed.x = data.readSigned2byte() / cLowPrecision;
            mTileSpeed.y = data.readSigned2byte() / cLowPrecision;
            mElastic = data.readSigned2byte() / cLowPrecision;
            // One unsigned byte cast to the enum, matching the last field of saveData.
            mDrawMode = (DrawMode)data.readUnSigned1byte();
        }
        /// <summary>
        /// Must run after every tile is loaded and listed, so that mParentIndex points into the
        /// final tile list. Tiles with index -1 keep their current parent.
        /// </summary>
        public void loadPostProcess()
        {
            if (mParentIndex > -1)
            {
                mParent = MapMgr.instance.TileMgr.getTileList()[mParentIndex];
            }
        }
        /// <summary>
        /// Writes fields in the exact order loadData reads them. The cast to int truncates: 0.12345
        /// × 10000 is 1234.5, stored as 1234 and loaded as 0.1234.
        /// </summary>
        public void saveData(ref BinaryData data)
        {
            // The sprite index is found from the path hash, so the tile's image must be registered
            // with TileMgr.
            data.writeUnSigned2byte(getIndex());

            data.writeSigned4byte((int)(Position.x * cPrecision));
            data.writeSigned4byte((int)(Position.y * cPrecision));
            data.writeSigned2byte(getLayer());

            data.writeSigned4byte((int)(DrawAngle * cPrecision));
            data.writeSigned4byte((int)(DrawScale.x * cPrecision));
            data.writeSigned4byte((int)(DrawScale.y * cPrecision));

            data.writeSigned2byte((int)(ScrollAmount.x * cLowPrecision));
            data.writeSigned2byte((int)(ScrollAmount.y * cLowPrecision));
            // The flag depends on the parent reference, but the stored index comes from when the
            // parent was set or loaded.
            if (Parent != null)
            {
                data.writeUnSigned1byte(1);
                data.writeUnSigned2byte(mParentIndex);
                data.writeSigned4byte((int)(mParentDis * cPrecision));
                data.writeSigned4byte((int)(mParentDir * cPrecision));
                data.writeSigned4byte((int)(mParentAngle * cPrecision));
            }
            else
            {
                data.writeUnSigned1byte(0);
            }

            data.writeUnSigned1byte(this.IsApplyLocalWind ? 1 : 0);
            data.writeUnSigned1byte(this.IsApplyGlobalWind ? 1 : 0);

            for (CornerId index = 0; index < CornerId.cNum; index++)
            {
                WindPower wp = WindInfo[(int)index];
                data.writeSigned2byte((int)(wp.OffsetRate * cLowPrecision));
                if (wp.OffsetRate > 0)
                {
                    data.writeSigned2byte((int)(wp.OffsetRestore * cLowPrecision));
                    data.writeSigned2byte((int)(wp.OffsetFriction * cLowPrecision));
                    data.writeSigned2byte((int)(wp.OffsetRandom * cLowPrecision));
                    data.writeSigned2byte((int)(wp.OffsetAnimSpeed * cLowPrecision));
                }
                data.writeSigned2byte((int)(wp.RotateRate * cLowPrecision));
                // Rotate tuning is written only when RotateRate is above zero, matching loadData.
                if (wp.RotateRate > 0)
                {
                    data.writeSigned2byte((int)(wp.RotateRestore * cLowPrecision));
                    data.writeSigned2byte((int)(wp.RotateFriction * cLowPrecision));
                    data.writeSigned2byte((int)(wp.RotateRandom * cLowPrecision));
                    data.writeSigned2byte((int)(wp.RotateAnimSpeed * cLowPrecision));
                }
            }

            data.writeSigned2byte((int)(mTileSpeed.x * cLowPrecision));
            data.writeSigned2byte((int)(mTileSpeed.y * cLowPrecision));
            data.writeSigned2byte((int)(mElastic * cLowPrecision));
            data.writeUnSigned1byte((int)mDrawMode);
        }

        /// <summary>
        /// The inverse of convLayerToOrder_. Example: order 10003 gives layer 3 and order -10002
        /// gives layer -2. Zero is treated as positive.
        /// </summary>
        int convOrderToLayer_(int order)
        {
            int sign = (int)Mathf.Sign(order);
            if (sign == 0) sign = 1;
            return order - sign * cTileLayerBase;
        }

        /// <summary>
        /// Example: layer 3 gives 10003, layer -2 gives -10002, and layer 0 has sign 0, forced to
        /// 1, giving 10000. Any layer survives the round trip through getLayer.
        /// </summary>
        int convLayerToOrder_(int layer)
        {
            int sign = (int)Mathf.Sign(layer);
            if (sign == 0) sign = 1;
            return sign * cTileLayerBase + layer;
        }
        public void setLayer(int layer)
        {
            DrawOrder = convLayerToOrder_(layer);
        }
        public int getLayer()
        {
            return convOrderToLayer_(DrawOrder);
        }

        /// <summary>
        /// Looks up this tile's sprite entry by path hash. This is the number saveData writes
        /// first.
        /// </summary>
        public int getIndex()
        {
            return MapMgr.instance.TileMgr.getSpriteIndex(mPathHash);
        }

        /// <summary>
        /// Writes a value by name and returns the value read back afterwards. With a null set_val
        /// it acts as a plain read.
        /// </summary>
        public ParamObj setParam(string param, ParamObj set_val)
        {
            return getParam(param, set_val);
        }

        /// <summary>
        /// Each known name reads one property into a fresh ParamObj. When set_val is given, the
        /// property is assigned first, so the result shows the value actually stored.
        /// </summary>
        public ParamObj getParam(string param, ParamObj set_val = null)
        {
            ParamObj ret = new ParamObj();
            switch (param)
            {
                // Raw DrawOrder, unlike the Layer case below, which passes through the
                // cTileLayerBase mapping.
                case "DrawOrder":
                    {
                        if (set_val != null) { DrawOrder = set_val.IntValue; }
                        ret.IntValue = DrawOrder;
                        break;
                    }
                case "Layer":
                    {
                        if (set_val != null) { setLayer(set_val.IntValue); }
                        ret.IntValue = getLayer();
                        break;
                    }
                case "DrawAngle":
                    {
                        if (set_val != null) { DrawAngle = set_val.FloatValue; }
                        ret.FloatValue = DrawAngle;
                        break;
                    }
                // The numeric suffix is the WindInfo index in CornerId order: 0 TL, 1 TR, 2 BL, 3
                // BR.
                case "OffsetRate_0":
                    {
                        if (set_val != null) { WindInfo[0].OffsetRate = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[0].OffsetRate;
                        break;
                    }
                case "OffsetRate_1":
                    {
                        if (set_val != null) { WindInfo[1].OffsetRate = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[1].OffsetRate;
                        break;
                    }
                case "OffsetRate_2":
                    {
                        if (set_val != null) { WindInfo[2].OffsetRate = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[2].OffsetRate;
                        break;
                    }
                case "OffsetRate_3":
                    {
                        if (set_val != null) { WindInfo[3].OffsetRate = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[3].OffsetRate;
                        break;
                    }
                case "OffsetFriction_0":
                    {
                        if (set_val != null) { WindInfo[0].OffsetFriction = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[0].OffsetFriction;
                        break;
                    }
                case "OffsetFriction_1":
                    {
                        if (set_val != null) { WindInfo[1].OffsetFriction = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[1].OffsetFriction;
                        break;
                    }
                case "OffsetFriction_2":
                    {
                        if (set_val != null) { WindInfo[2].OffsetFriction = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[2].OffsetFriction;
                        break;
                    }
                case "OffsetFriction_3":
                    {
                        if (set_val != null) { WindInfo[3].OffsetFriction = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[3].OffsetFriction;
                        break;
                    }
                case "OffsetRestore_0":
                    {
                        if (set_val != null) { WindInfo[0].OffsetRestore = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[0].OffsetRestore;
                        break;
                    }
                case "OffsetRestore_1":
                    {
                        if (set_val != null) { WindInfo[1].OffsetRestore = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[1].OffsetRestore;
                        break;
                    }
                case "OffsetRestore_2":
                    {
                        if (set_val != null) { WindInfo[2].OffsetRestore = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[2].OffsetRestore;
                        break;
                    }
                case "OffsetRestore_3":
                    {
                        if (set_val != null) { WindInfo[3].OffsetRestore = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[3].OffsetRestore;
                        break;
                    }
                case "OffsetRandom_0":
                    {
                        if (set_val != null) { WindInfo[0].OffsetRandom = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[0].OffsetRandom;
                        break;
                    }
                case "OffsetRandom_1":
                    {
                        if (set_val != null) { WindInfo[1].OffsetRandom = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[1].OffsetRandom;
                        break;
                    }
                case "OffsetRandom_2":
                    {
                        if (set_val != null) { WindInfo[2].OffsetRandom = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[2].OffsetRandom;
                        break;
                    }
                case "OffsetRandom_3":
                    {
                        if (set_val != null) { WindInfo[3].OffsetRandom = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[3].OffsetRandom;
                        break;
                    }
                case "OffsetAnimSpeed_0":
                    {
                        if (set_val != null) { WindInfo[0].OffsetAnimSpeed = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[0].OffsetAnimSpeed;
                        break;
                    }
                case "OffsetAnimSpeed_1":
                    {
                        if (set_val != null) { WindInfo[1].OffsetAnimSpeed = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[1].OffsetAnimSpeed;
                        break;
                    }
                case "OffsetAnimSpeed_2":
                    {
                        if (set_val != null) { WindInfo[2].OffsetAnimSpeed = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[2].OffsetAnimSpeed;
                        break;
                    }
                case "OffsetAnimSpeed_3":
                    {
                        if (set_val != null) { WindInfo[3].OffsetAnimSpeed = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[3].OffsetAnimSpeed;
                        break;
                    }
                case "RotateRate_0":
                    {
                        if (set_val != null) { WindInfo[0].RotateRate = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[0].RotateRate;
                        break;
                    }
                case "RotateRate_1":
                    {
                        if (set_val != null) { WindInfo[1].RotateRate = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[1].RotateRate;
                        break;
                    }
                case "RotateRate_2":
                    {
                        if (set_val != null) { WindInfo[2].RotateRate = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[2].RotateRate;
                        break;
                    }
                case "RotateRate_3":
                    {
                        if (set_val != null) { WindInfo[3].RotateRate = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[3].RotateRate;
                        break;
                    }
                case "RotateFriction_0":
                    {
                        if (set_val != null) { WindInfo[0].RotateFriction = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[0].RotateFriction;
                        break;
                    }
                case "RotateFriction_1":
                    {
                        if (set_val != null) { WindInfo[1].RotateFriction = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[1].RotateFriction;
                        break;
                    }
                case "RotateFriction_2":
                    {
                        if (set_val != null) { WindInfo[2].RotateFriction = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[2].RotateFriction;
                        break;
                    }
                case "RotateFriction_3":
                    {
                        if (set_val != null) { WindInfo[3].RotateFriction = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[3].RotateFriction;
                        break;
                    }
                case "RotateRestore_0":
                    {
                        if (set_val != null) { WindInfo[0].RotateRestore = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[0].RotateRestore;
                        break;
                    }
                case "RotateRestore_1":
                    {
                        if (set_val != null) { WindInfo[1].RotateRestore = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[1].RotateRestore;
                        break;
                    }
                case "RotateRestore_2":
                    {
                        if (set_val != null) { WindInfo[2].RotateRestore = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[2].RotateRestore;
                        break;
                    }
                case "RotateRestore_3":
                    {
                        if (set_val != null) { WindInfo[3].RotateRestore = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[3].RotateRestore;
                        break;
                    }
                case "RotateRandom_0":
                    {
                        if (set_val != null) { WindInfo[0].RotateRandom = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[0].RotateRandom;
                        break;
                    }
                case "RotateRandom_1":
                    {
                        if (set_val != null) { WindInfo[1].RotateRandom = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[1].RotateRandom;
                        break;
                    }
                case "RotateRandom_2":
                    {
                        if (set_val != null) { WindInfo[2].RotateRandom = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[2].RotateRandom;
                        break;
                    }
                case "RotateRandom_3":
                    {
                        if (set_val != null) { WindInfo[3].RotateRandom = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[3].RotateRandom;
                        break;
                    }
                case "RotateAnimSpeed_0":
                    {
                        if (set_val != null) { WindInfo[0].RotateAnimSpeed = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[0].RotateAnimSpeed;
                        break;
                    }
                case "RotateAnimSpeed_1":
                    {
                        if (set_val != null) { WindInfo[1].RotateAnimSpeed = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[1].RotateAnimSpeed;
                        break;
                    }
                case "RotateAnimSpeed_2":
                    {
                        if (set_val != null) { WindInfo[2].RotateAnimSpeed = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[2].RotateAnimSpeed;
                        break;
                    }
                case "RotateAnimSpeed_3":
                    {
                        if (set_val != null) { WindInfo[3].RotateAnimSpeed = set_val.FloatValue; }
                        ret.FloatValue = WindInfo[3].RotateAnimSpeed;
                        break;
                    }
                case "IsApplyLocalWind":
                    {
                        if (set_val != null) { IsApplyLocalWind = set_val.BoolValue; }
                        ret.BoolValue = IsApplyLocalWind;
                        break;
                    }
                case "IsApplyGlobalWind":
                    {
                        if (set_val != null) { IsApplyGlobalWind = set_val.BoolValue; }
                        ret.BoolValue = IsApplyGlobalWind;
                        break;
                    }
                // Setting from a Vector2 turns it into a Vector3 with z 0, so the create-order
                // depth is lost. Reading drops z.
                case "Position":
                    {
                        if (set_val != null) { Position = set_val.Vector2Value; }
                        ret.Vector2Value = Position;
                        break;
                    }
                case "DrawScale":
                    {
                        if (set_val != null) { DrawScale = set_val.Vector2Value; }
                        ret.Vector2Value = DrawScale;
                        break;
                    }
                case "ScrollAmount":
                    {
                        if (set_val != null) { ScrollAmount = set_val.Vector2Value; }
                        ret.Vector2Value = ScrollAmount;
                        break;
                    }
                // An unknown name changes nothing and returns null, so callers must check for null
                // before using the result.
                default:
                    {
                        ret = null;
                        break;
                    }
            }
            return ret;
        }
    }
}
