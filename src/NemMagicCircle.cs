/*
 * A pooled ring effect. Awake builds four fading circle sprites, each on its own GameObject, and
 * setActive and emit restart chosen circles at a position with fresh alpha and scale. Each frame,
 * Update steps every circle: it grows by its ScaleDiff and fades by its AlphaDiff until alpha
 * drops below zero, then hides itself. Once no circle was active at the start of a frame, this
 * object deactivates itself. Circles 0 and 1 are the placement rings, and 2 and 3 are the pair
 * that emit places on either side.
 */
using System.Collections.Generic;
using MelbeFen.Graphic;
using static MelbeFen.Math;
using MelbeFen.Object;
using MelbeFen.Particle;
using UnityEngine;

class NemMagicCircle : PlayObject {
    class MagicCircle {
        SpriteAnimObject mCircle = null;

        public MagicCircle() {
            Alpha = 1;
            Scale = 1;
            AlphaDiff = 0;
            ScaleDiff = 0;
            this.Color = Color.white;
        }

        public float Alpha { get; set; }

        public float Scale { get; set; }

        public Color Color { get; set; }

        public float AlphaDiff { get; set; }

        public float ScaleDiff { get; set; }

        public bool IsActive { get { return mCircle.gameObject.activeSelf; } }

        public void SetActive(Vector3 pos) {
            mCircle.gameObject.SetActive(true);
            mCircle.Position = pos;
        }


        public void load() {
            GameObject obj = new GameObject();
            mCircle = obj.AddComponent<SpriteAnimObject>();
            mCircle.ShaderType = ShaderMgr.ShaderTypeId.Add;
            mCircle.loadImage("data/Doll/Nem/image/MagicLineCircle.spr", 30, new Vector2(86, 88));
            mCircle.AnimSpeed = 0.5f;
            mCircle.DrawScale = new Vector3(0.4f, 1);
            mCircle.DrawOrder = 10000;
            mCircle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Scale is applied before the alpha check and the diffs are added after drawing, so the
        /// first frame after SetActive shows the caller's values. For circle 3, alpha 0.7 falling
        /// by 0.06 is drawn from 0.7 down to 0.04 over 12 frames. The 13th frame sees -0.02 and
        /// hides the circle.
        /// </summary>
        public void update() {
            if (mCircle.gameObject.activeSelf) {
                mCircle.DrawScale = new Vector3(0.4f, 1) * Scale;
                if (Alpha < 0) {
                    mCircle.gameObject.SetActive(false);
                    return;
                }
                mCircle.DrawColor = new Color(Color.r, Color.g, Color.b, Alpha);

                Alpha += AlphaDiff;
                Scale += ScaleDiff;
            }
        }
    }

    List<MagicCircle> mCircles = new List<MagicCircle>();

    public NemMagicCircle() { }

    public void setActive(Vector3 pos) {
        this.transform.position = pos;
        if (!this.gameObject.activeSelf) {
            // Circle 1 is restarted only when the effect starts from an inactive state. While the
            // effect is already showing, repeated calls restart circle 0 alone. Indexes 0 to 3
            // rely on Awake having added the four circles in this order.
            MagicCircle m = mCircles[1];
            if (m != null) {
                m.SetActive(pos);
                m.Alpha = 1;
                m.Scale = 1;
            }
        }
        this.gameObject.SetActive(true);
        {
            MagicCircle m = mCircles[0];
            if (m != null) {
                m.SetActive(pos);
                m.Alpha = 1;
                m.Scale = 1;
            }
        }
    }

    /// <summary>
    /// frip picks the side. With frip 1, circle 2 appears 20 to the left and circle 3 20 to the
    /// right, and -1 swaps them. emit does not activate this object, and the circles it starts only
    /// advance in this object's Update.
    /// </summary>
    public void emit(int frip) {
        {
            CreateArgs args = new CreateArgs();
            args.ImageIndex = ParticleSystem.Type_Light;
            args.Position = new MinMaxVector3(this.transform.position);
            args.Speed = new MinMaxVector3(Vector3.zero);
            args.Life = new MinMaxFloat(15, 30);
            args.Scale = new MinMaxVector3(Vector2.one * 0.5f, Vector2.one * 3);
            args.ScaleFromTo = new MinMaxFloat(1, 2);
            args.Gravity = new MinMaxFloat(0);
            args.Order = new MinMaxFloat(10000);
            args.ColorFromTo = new MinMaxColor(new Color(0, 0.5f, 1, 0.5f), new Color(1, 0, 1, 0));
            args.ShaderType = ShaderMgr.ShaderTypeId.Add;
            ParticleMgr.Emit(args, 3);
        }

        {
            MagicCircle m = mCircles[2];
            if (m != null) {
                m.SetActive(this.transform.position + new Vector3(frip * -20, 0));
                m.Alpha = 0.7f;
                m.Scale = 1.2f;
            }
        }
        {
            MagicCircle m = mCircles[3];
            if (m != null) {
                m.SetActive(this.transform.position + new Vector3(frip * 20, 0));
                m.Alpha = 0.7f;
                m.Scale = 1.5f;
            }
        }
    }

    public override void Awake() {
        base.Awake();
        {
            MagicCircle m = new MagicCircle();
            m.load();
            m.ScaleDiff = 0.05f;
            m.AlphaDiff = -0.1f;
            mCircles.Add(m);
        }
        {
            MagicCircle m = new MagicCircle();
            m.load();
            m.ScaleDiff = 0.05f;
            m.AlphaDiff = -0.1f;
            m.Color = new Color(0, 0.5f, 1, 1);
            mCircles.Add(m);
        }
        {
            MagicCircle m = new MagicCircle();
            m.load();
            m.ScaleDiff = 0.05f;
            m.AlphaDiff = -0.05f;
            m.Color = new Color(1, 0.5f, 0.1f, 1);
            mCircles.Add(m);
        }
        {
            MagicCircle m = new MagicCircle();
            m.load();
            m.ScaleDiff = 0.1f;
            m.AlphaDiff = -0.06f;
            m.Color = new Color(1, 0.5f, 0.1f, 1);
            mCircles.Add(m);
        }
    }

    public override void Update() {
        base.Update();
        bool isAnyActive = false;

        foreach (var c in mCircles) {
            // Activity is read before update runs, so the object stays on for one extra frame
            // after the last circle hides and turns off on the next.
            isAnyActive |= c.IsActive;
            c.update();
        }

        if (!isAnyActive) {
            this.gameObject.SetActive(false);
        }
    }

}
