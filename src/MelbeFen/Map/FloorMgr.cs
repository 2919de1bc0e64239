/*
 * Owns the list of Floor segments and every operation on them: placing new floors with endpoint
 * snapping, bulk load and save, deletion, and line and proximity collision tests. Floors are
 * created as GameObjects carrying a Floor component and registered in mFloorList. The list order
 * decides snapping, saving and first-hit ray casts. Floor.loadData calls back into adjustPoint
 * while loading, so each floor snaps only to floors loaded before it.
 */
using UnityEngine;
using System.Collections.Generic;

using MelbeFen.Basis;
using MelbeFen.ToolBase;

namespace MelbeFen.Map
{
    /// <summary>
    /// 床データ管理クラス
    /// @brief 毎フレームデータを整形こそしないが、
    ///        外部からのデータに対する整形は行うクラス
    /// </summary>
    public class FloorMgr {

        /// <summary>
        /// 当たり判定情報
        /// </summary>
        public class HitInfo
        {
            /// <summary>
            /// Set by collisionFloor to n2, the signed distance of the segment's end from the floor
            /// line along its normal; on a miss the object is left as it was.
            /// </summary>
            public float ContactAmount = -1.0f;         // 接触位置(ヒットしなかった場合は位置不定)
            public Vector3 HitPosition = Vector3.zero;  // ヒットした位置
        }

        /// <summary>
        /// reycastモード
        /// </summary>
        public enum RayCastMode
        {
            cFirstHit,  // 最初に当たった物
            cNearest,   // 最も近い物
            cFarthest   // 最も遠い物
        }

        private List<Floor> mFloorList = new List<Floor>();


        public void initialize() 
        {
            // A default floor 2000 units long at height -100, spanning x from -1000 to 1000.
            entryFloor(new Vector3(-1000.0f, -100.0f, 0.0f), new Vector3(2000.0f, 0.0f, 0.0f));
        }

        public void update() 
        {
        }

        /// <summary>
        /// 床の削除
        /// </summary>
        public void deleteFloor(Floor floor)
        {
            // Unity defers Destroy until the end of the frame, but the floor leaves the list at
            // once, so later queries skip it.
            MonoBehaviour.Destroy(floor.gameObject);
            mFloorList.Remove(floor);
        }

        /// <summary>
        /// 床を全消し
        /// </summary>
        public void allDeleteFloor()
        {
            foreach (Floor floor in mFloorList) {
                MonoBehaviour.Destroy(floor.gameObject);
            }//foreach.e
            mFloorList.Clear();
        }

        /// <summary>
        /// 床のリストを取得
        /// </summary>
        public List<Floor> getFloorList()
        {
            return mFloorList;
        }

        /// <summary>
        /// 指定した点を近くの床の点に補正する
        /// 補正が行われた場合は true が戻る
        /// </summary>
        public bool adjustPoint(ref Vector3 pos) 
        {
            foreach (Floor floor in mFloorList) {
                Vector3 root = floor.getPosition();
                Vector3 tip = floor.getPosition() + floor.getScaledVector();
                const float cThreshold = 16.0f;
                // Squared-distance test: 16 means a radius of 4 units. A point at (103,0,0) is 9
                // from a root at (100,0,0) and snaps to it. Roots are checked before tips, and the
                // first matching floor in list order wins.
                if ((pos - root).sqrMagnitude < cThreshold) {
                    pos = root;
                    return true;
                } else if ((pos - tip).sqrMagnitude < cThreshold) {
                    pos = tip;
                    return true;
                }
            }//foreach.e
            return false;
        }

        /// <summary>
        /// エディタ上で床を設置する
        /// </summary>
        public void entryFloor(Vector3 pos, Vector3 vec) 
        {
            Vector3 tip_pos = pos + vec;
            // A zero offset would give no direction, so nothing is placed; lengths under 3 are
            // kept but logged.
            if (vec.sqrMagnitude == 0.0f) {
                return;
            } else if (vec.sqrMagnitude < 3 * 3) {
                LogWindow.AddLog("MapEditor", "非常に短い床(長さ3以下)が設置されました");
                LogWindow.AddLog("MapEditor", pos);
            }
            if (adjustPoint(ref pos)) {
                LogWindow.AddLog("MapEditor", "点が近いので補正しました");
            }
            if (adjustPoint(ref tip_pos)) {
                LogWindow.AddLog("MapEditor", "点が近いので補正しました");
            }
            // Both ends may snap onto the same point, which again leaves no direction.
            if ((tip_pos - pos).sqrMagnitude == 0.0f) return;
            GameObject go = new GameObject("Floor");
            go.transform.position = pos;
            Floor floor = go.AddComponent<Floor>();
            // The floor is built from the snapped ends, so its length can differ from vec.
            floor.init(tip_pos - pos);
            mFloorList.Add(floor);
        }

        public void loadData(BinaryData data)
        {
            // 全削除
            allDeleteFloor();
            // Each pass consumes one floor record, laid out as Floor.saveData writes it, until the
            // data is exhausted.
            while (data.isEOF() == false) {
                GameObject go = new GameObject("Floor");
                Floor floor = go.AddComponent<Floor>();
                floor.loadData(data);
                mFloorList.Add(floor);
            }
        }

        public void saveData(ref BinaryData data)
        {
            foreach (var floor in getFloorList()) {
                floor.saveData(ref data);
            }
        }
        /// <summary>
        /// ある一点から伸ばした線と接触している床
        /// </summary>
        public Floor rayCastFloor(ref HitInfo info, Vector3 pos, Vector3 vec, RayCastMode mode = RayCastMode.cFirstHit)
        {
            switch(mode){
                case RayCastMode.cFirstHit:
                    // Takes the first floor in list order that the segment crosses; info holds
                    // that hit.
                    foreach (var floor in getFloorList()) {
                        if (collisionFloor(ref info,floor, pos, vec)) { 
                            return floor;
                        }
                    }
                    break;
                case RayCastMode.cNearest:
                    {
                        Floor nearest_floor = null;
                        float nearest = float.MaxValue;
                        foreach (var floor in getFloorList()) {
                            // A fresh HitInfo per floor keeps a miss or a farther hit from
                            // overwriting the caller's info. info is replaced only when a strictly
                            // closer hit is found, so ties keep the earlier floor.
                            HitInfo temp = new HitInfo();
                            if (collisionFloor(ref temp, floor, pos, vec)) {
                                Vector3 dist = temp.HitPosition - pos;
                                if (dist.sqrMagnitude < nearest) {
                                    nearest_floor = floor;
                                    info = temp;
                                    nearest = dist.sqrMagnitude;
                                }
                            }
                        }
                        return nearest_floor;
                    }
                case RayCastMode.cFarthest:
                    {
                        Floor farthest_floor = null;
                        // Starting at zero means a hit exactly at pos never counts as the
                        // farthest.
                        float farthest = 0.0f;
                        foreach (var floor in getFloorList()) {
                            HitInfo temp = new HitInfo();
                            if (collisionFloor(ref temp, floor, pos, vec)) {
                                Vector3 dist = temp.HitPosition - pos;
                                if (dist.sqrMagnitude > farthest) {
                                    farthest_floor = floor;
                                    info = temp;
                                    farthest = dist.sqrMagnitude;
                                }
                            }
                        }
                        return farthest_floor;
                    }
            }
            // Reached only when cFirstHit finds nothing; info is then unchanged.
            return null;
        }
        /// <summary>
        /// 指定した床に線が交点を持っているか調べる
        /// </summary>
        public bool collisionFloor(ref HitInfo info, Floor floor, Vector3 pos, Vector3 vec) 
        {
            Vector3 d1 = pos - floor.getPosition();
            Vector3 d2 = pos + vec - floor.getPosition();
            // n1 and n2 are the signed distances of the segment's start and end from the floor's
            // line, measured along its normal.
            float n1 = Math.dotProduct(d1, floor.getNormal());
            float n2 = Math.dotProduct(d2, floor.getNormal());
            // A negative product means the ends lie strictly on opposite sides; an end lying
            // exactly on the line gives zero and is not a hit.
            if ( n1 * n2 < 0.0f ) {
                // The fraction of the segment at which it crosses the line: n1 = 3 and n2 = -1
                // give rate 0.75.
                float rate = Mathf.Abs(n1) / (Mathf.Abs(n1) + Mathf.Abs(n2));
                Vector3 contact_position = pos + vec * rate;
                // ベクトルの先端が線分に乗っているか
                float distance = Math.dotProduct(contact_position - floor.getPosition(), floor.getVector());
                if (0 <= distance && distance <= floor.getSize()) {
                    info.ContactAmount = n2;
                    info.HitPosition = contact_position;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 指定した床の押し出し判定
        /// 他と内和感をなくす為、移動ベクトルに対する接触判定ではなく、
        /// 現在位置に対する判定
        /// </summary>
        public bool collisionFloor(Floor floor, Vector3 pos, float margin)
        {
            Vector3 d1 = pos - floor.getPosition();
            float n1 = Math.dotProduct(d1, floor.getNormal());
            // The perpendicular distance must be strictly under margin.
            if (margin > Mathf.Abs(n1)) {
                float distance = Math.dotProduct(d1, floor.getVector());
                // Along the floor the range is widened by margin at both ends: with margin 2 and
                // size 10, positions from -2 to 12 count.
                if (-margin <= distance && distance <= floor.getSize() + margin) {
                    return true;
                }
            }
            return false;
        }
    }
}
