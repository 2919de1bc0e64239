/*
 * Drives a character point: it runs the base gravity and floor push-out, then adds a speed term
 * along the floor it stands on, then moves sideways by the rounded MoveHorizon along that floor.
 * The sideways move casts a ray from the current position toward the target. A non-wall hit snaps
 * the point onto that floor's line. With no hit, it probes downward to follow a falling floor, and
 * if that also finds nothing it moves freely and becomes airborne.
 */
using UnityEngine;
using MelbeFen.Map;

namespace MelbeFen.Collision
{
	public class CharaPoint : CollisionPointBase
	{

		Vector3 mContactVector;

		public float MoveHorizon;

		protected override void initialize_()
		{
			base.initialize_();
			Friction = 0.5f;
		}

		protected override void collisionCheck_()
		{
			base.collisionCheck_();

			if(mContactFloor != null && !mContactFloor.isWall() && !isAir())
			{
				Vector3 gravityVector = new Vector3(0,Gravity,0);
				// Scales the floor vector by Math.dotProduct of the gravity vector and that floor
				// vector. While grounded, this is added to Speed every frame.
				Vector3 v = Math.dotProduct(gravityVector, mContactFloor.getVector()) * mContactFloor.getVector();

				Speed += v;
			}

			resolveMoveHorizon_();
		}

		void resolveMoveHorizon_()
		{
			// The horizontal default applies when there is no floor. The contact vector is
			// refreshed even when no move follows.
			mContactVector = new Vector3(1,0,0);
			if(getContactFloor() != null)
			{
				mContactVector = getContactFloor().getVector();
			}

			// Any MoveHorizon between -0.5 and 0.5 rounds to zero, so it gives no move.
			if(Mathf.RoundToInt(MoveHorizon) == 0)
			{
				return;
			}
			Vector3 push = Vector3.zero;

			Vector3 p0 = getPosition();
			p0.z = 0;
			// The sign of x flips the floor vector so a positive MoveHorizon always heads toward
			// +x. For example, floor vector (-0.8,-0.6,0) with MoveHorizon 2 gives (1.6,1.2,0).
			Vector3 move_v = Mathf.Sign(mContactVector.x) * mContactVector * Mathf.Round(MoveHorizon); 
			Vector3 p1 = p0 + move_v;


			FloorMgr.HitInfo ret_hitinfo = new FloorMgr.HitInfo();
			Floor ret_floor = MapMgr.instance.FloorMgr.rayCastFloor(ref ret_hitinfo, p0, p1 - p0, FloorMgr.RayCastMode.cNearest);
			if(ret_floor != null)
			{
				if(!ret_floor.isWall())
				{
					// 生成と地面の交点を求める 
					Vector3 p_ret = p1 + new Vector3(0,100000,0);
					Vector3 over_hit = Vector3.zero;

					// Crosses a long vertical line at the target x with the floor's line, extended
					// 100000 units both ways, to get the floor height there.
					if(Math.getCrossPoint(ref over_hit, p1, p_ret, ret_floor.getPosition()-ret_floor.getVector()*100000, ret_floor.getPosition()+ret_floor.getVector()*100000))
					{
						// Lifts the point Gravity*0.1 (0.098 by default) above the floor.
						over_hit.y += Gravity * 0.1f;
						Vector3 v = over_hit - getPosition();

						push += v;
						push.z = 0;

						mContactFloor = ret_floor;
						mContactVector = ret_floor.getVector();
					}
				}
			}
			else
			{
				// Looks down by |MoveHorizon| from the target, so the point follows floors that
				// drop at most that far.
				Vector3 p_ret = p1 + new Vector3(0,-Mathf.Abs(MoveHorizon),0);

				Floor ret_floor2 = MapMgr.instance.FloorMgr.rayCastFloor(ref ret_hitinfo, p1, p_ret - p1, FloorMgr.RayCastMode.cNearest);
				if(ret_floor2 != null)
				{
					// 生成と地面の交点を求める 
					Vector3 over_hit = ret_hitinfo.HitPosition;
					over_hit.y += Gravity * 0.1f;
					Vector3 v = over_hit - getPosition();

					push += v;
					push.z = 0;

					mContactFloor = ret_floor2;
					mContactVector = ret_floor2.getVector();
				}
				else
				{
					// No floor is found, so the point takes the full move and detaches.
					push += move_v;
					push.z = 0;

					mContactFloor = null;
					mContactVector = new Vector3(1,0,0);

					mIsAir = true;
				}

			}

			transform.Translate(push);
		}
	}
}
