/*
 * Holds draw state that LateUpdate copies onto the transform each frame, so position, angle and
 * scale are set through these fields rather than on the transform.
 */
using UnityEngine;

namespace MelbeFen.Object
{
    /**
     * 描画するゲームオブジェクトが継承する基底クラス
     */
    public class DrawObject : MonoBehaviour
    {
        public Vector3 DrawScale = Vector3.one;

        public Vector3 Position;

        public Color DrawColor { get; set; } = Color.white;

        public float DrawAngle;

        public int DrawOrder;

        public float DrawIndex;

        //------------------------
        protected virtual float getRotateReversal()
        {
            return transform.localScale.x;
        }

        //------------------------
        public virtual void Start()
        {
        }

        //------------------------
        public virtual void LateUpdate()
        {
            transform.position = Position;
            // The sign of the x scale flips the rotation axis; it is read before the next line
            // resets the scale, so it sees last frame's value.
            transform.rotation = Quaternion.AngleAxis(DrawAngle, getRotateReversal() * Vector3.forward);
            transform.localScale = DrawScale;
        }
    }
}
