/*
 * Holds one straight floor segment as a MonoBehaviour: its start is the transform position, and
 * setVector splits an offset into a unit direction, a length and a perpendicular normal. loadData
 * and saveData read and write the same record in the same order, with fixed-point values scaled by
 * cPrecision. Loading snaps both ends through MapMgr.instance.FloorMgr.adjustPoint, so the map
 * manager must exist first.
 */
using UnityEngine;

using MelbeFen.Basis;

namespace MelbeFen.Map{
    //============================================================================
    /// 床
    /// @brief 床の情報・状態を保持するクラス
    ///
    public class Floor 
        : MonoBehaviour
    {
        /// <summary>
        /// Fixed-point scale: a stored 12345 reads as 1.2345, and saving truncates toward zero, so
        /// 1.23456 is written as 12345.
        /// </summary>
        const float cPrecision = 10000.0f;

        Vector3 mVector;
        Vector3 mNormal;
        float mSize;
        float mFriction;
        bool mIsThrough = false;
        bool mIsWall = false;

        public void loadData(BinaryData data)
        {
            //位置
            Vector3 pos; {
                pos.x = data.readSigned4byte() / cPrecision;
                pos.y = data.readSigned4byte() / cPrecision;
                pos.z = data.readSigned4byte() / cPrecision;
                MapMgr.instance.FloorMgr.adjustPoint(ref pos);
                transform.position = pos;
            }  
            // 大きさ・方向
            {
                float x = data.readSigned4byte() / cPrecision;
                float y = data.readSigned4byte() / cPrecision;
                float z = data.readSigned4byte() / cPrecision;
                float length = data.readSigned4byte() / cPrecision;
                // The stored direction is a unit vector and length is its size, as saveData writes
                // them. The end is rebuilt from the already snapped start and then snapped itself,
                // so the kept vector can differ from the stored one.
                Vector3 end = pos + (new Vector3(x, y, z) * length);
                MapMgr.instance.FloorMgr.adjustPoint(ref end);
                setVector(end-pos);
            }
            mFriction = data.readSigned4byte() / cPrecision;
            // Only the byte value 1 means pass-through; any other value reads as solid.
            mIsThrough = (data.readUnSigned1byte() == 1) ? true : false;
        }
        public void saveData(ref BinaryData data)
        {
            Vector3 pos = transform.position;
            data.writeSigned4byte((int)(pos.x * cPrecision));
            data.writeSigned4byte((int)(pos.y * cPrecision));
            data.writeSigned4byte((int)(pos.z * cPrecision));
            data.writeSigned4byte((int)(getVector().x * cPrecision));
            data.writeSigned4byte((int)(getVector().y * cPrecision));
            data.writeSigned4byte((int)(getVector().z * cPrecision));
            // Size follows the unit direction, matching the length field that loadData reads after
            // the direction.
            data.writeSigned4byte((int)(mSize * cPrecision));
            data.writeSigned4byte((int)(mFriction * cPrecision));
            data.writeUnSigned1byte((mIsThrough) ? 1 : 0);
        }
        public void init(Vector3 vec)
        {
            setVector(vec);
            // init leaves mIsThrough as it is, which is false unless setThrough was called.
            mFriction = 0.9f;
        }
        public void setVector(Vector3 vec)
        {
            mVector = vec;
            // A zero vec leaves size 0 and, after Normalize, a zero direction and normal;
            // entryFloor filters that case out before calling init.
            mSize = mVector.magnitude;
            mVector.Normalize();
            // The normal is the direction turned a quarter turn in the XY plane: direction (1,0)
            // gives normal (0,-1). Its z is never written, so it stays zero.
            mNormal.x = mVector.y;
            mNormal.y = -mVector.x;
        }
        public void setThrough(bool is_through)
        {
            mIsThrough = is_through;
        }

        public Vector3 getVector()
        {
            return mVector;
        }
        public Vector3 getNormal()
        {
            return mNormal;
        }
        public Vector3 getPosition()
        {
            return transform.position;
        }
        public Vector3 getScaledVector()
        {
            return getVector() * getSize();
        }
        public float getSize()
        {
            return mSize;
        }
        public float getFriction()
        {
            return mFriction;
        }
        public bool isThrough()
        {
            return mIsThrough;
        }
        public bool isWall()
        {
            return mIsWall;
        }

        void Start()
        {
        }
        void Update()
        {
        }
    }
}
