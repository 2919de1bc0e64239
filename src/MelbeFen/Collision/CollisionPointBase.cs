/*
 * Each frame, the point applies gravity and air damping to Speed, moves by it, then pushes itself
 * out of any map floor it crossed. The segment from the position saved before the move to the new
 * one decides which floor sides were crossed. The push repeats up to ten times. The total push is
 * also added to Speed. A hit floor with no downward push marks the point grounded and applies
 * Friction. Subclasses hook initialize_ and collisionCheck_.
 */
using UnityEngine;
using MelbeFen.Map;
using MelbeFen.ToolBase;

namespace MelbeFen.Collision
{
	public class CollisionPointBase : MonoBehaviour
	{
		Vector3 mPrePos;
       
		
		public float AirFriction;
		public float Friction;

		public float Gravity;
		public Vector3 Speed;

		public bool IsFall;

		protected Floor mContactFloor;
		protected bool mIsAir;
		bool mIsPreAir;

		public Color Color = Color.red;
		public Vector3 getPosition()
		{
			return transform.position;
		}
		public Vector3 getPrePosition()
		{
			return mPrePos;
		}
		public Floor getContactFloor()
		{
			return mContactFloor;
		}
		public bool isAir()
		{
			return mIsAir;
		}

		public bool IsContactNow
		{
			// This is true only on the landing frame.
			get{return (!mIsAir)&& mIsPreAir;}	
		}

		void Start()
		{
			initialize_();
		}

		protected virtual void initialize_()
		{
			mPrePos = transform.position;
			Speed = Vector3.zero;
			Gravity = 0.98f;
			AirFriction = 0.99f;

			Friction = 0;

			IsFall = false;
		}



		void Update()
		{
			// Must be saved before collisionCheck_ rewrites mIsAir.
			mIsPreAir = mIsAir;
			Speed.y -= Gravity;
			Speed *= AirFriction;
			mPrePos = transform.position;
			transform.Translate(Speed);


			collisionCheck_();
		}

		protected virtual void collisionCheck_()
		{
			Vector3 push = Vector3.zero;
			Vector3 accv = Vector3.zero;

			mContactFloor = resolvePushVector_(ref push, ref accv, transform.position, mPrePos);
			// A downward push (a ceiling) still counts as air.
			mIsAir = mContactFloor == null || push.y < 0;
			Color = mIsAir ? Color.red : Color.blue;

			transform.Translate(push);
			Speed += accv;

			if(!mIsAir)
			{
				// CharaPoint's 0.5 halves the speed each grounded frame.
				Speed *= (1-Friction);
			}
		}

		protected Floor resolvePushVector_(ref Vector3 result_push, ref Vector3 result_accv, Vector3 pos, Vector3 pre_pos)
		{
			Vector3 p = pos;
			Floor prev_contact = null;

			bool resolved = false;

			const int cResolveIterate = 10;
			for(int i = 0; i < cResolveIterate; i++)
			{
				bool is_correct = false;
				Vector3 max = Vector3.zero;
				Vector3 min = Vector3.zero;

				foreach(Floor floor in MapMgr.instance.FloorMgr.getFloorList())
				{
					float d1 = Math.dotProduct(p-floor.getPosition(), floor.getNormal());

					// Signed distances to the floor line before and after the move have opposite
					// signs when the point crossed it.
					bool back = Math.dotProduct(pre_pos-floor.getPosition(), floor.getNormal())*d1 < 0;

					if(back && floor.isThrough() )
					{
						// A crossed through-floor blocks only when the sign of its vector's x
						// times d1 is positive and IsFall is off.
						back = Mathf.Sign(floor.getVector().x) * d1 > 0 && !IsFall;
					}
					
					if(back)
					{
						FloorMgr.HitInfo ret_hitinfo = new FloorMgr.HitInfo ();

						if(MapMgr.instance.FloorMgr.collisionFloor(ref ret_hitinfo, floor, pre_pos, p-pre_pos))
						{
							
							Vector3 push_out;

							float dist = ret_hitinfo.ContactAmount;
							// Pushes slightly past contact so the point ends outside the line.
							float offset = Mathf.Sign(dist) * 0.01f * Gravity;

							push_out = (dist+offset) * -floor.getNormal();

							// Per axis, it keeps the largest positive and most negative pushes, so
							// floors pushing the same way do not add up.
							max.x = Mathf.Max(max.x, push_out.x);
							min.x = Mathf.Min(min.x, push_out.x);

							max.y = Mathf.Max(max.y, push_out.y);
							min.y = Mathf.Min(min.y, push_out.y);
							is_correct = true;

							prev_contact = floor;
						}
					}
				}

				if(!is_correct)
				{
					resolved = true;
					break;
				}

				Vector3 v = (max + min);
				p += v;

				result_push = result_push + v;
			}

			// After ten passes with contact, it logs, but the push is still applied.
			if(!resolved)
			{
				LogWindow.AddLog("CharaPosition", "解決失敗");
			}

			result_accv = result_push;
			// Returns the last floor hit in any pass, or null.
			return prev_contact;
		}
		
	}
}
