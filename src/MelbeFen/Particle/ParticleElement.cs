/*
 * One pooled particle. init gives it a hidden Collision.PhysPoint, and setParam samples a
 * CreateArgs into it when ParticleMgr.Emit activates it. LateUpdate then interpolates scale and
 * colour by the share of life used and moves the particle. When life runs out, it deactivates
 * itself so the pool can reuse it. Without HitGround it integrates its own speed and gravity; with
 * HitGround the PhysPoint does the moving and the particle copies its position.
 */
using System;
using UnityEngine;
using MelbeFen.Graphic;


namespace MelbeFen.Particle
{
	public class ParticleElement : MelbeFen.Object.MeshObject
	{
		public static GameObject Create()
		{
			return UnityEngine.Object.Instantiate(MelbeFen.Object.PrefabCache.load("MelbeFen/Prefabs/Particle"));
		}

		private float mGravity = -0.98f;
		private float mFriction= 1.0f;
		private float mReflect = 1.0f;

		private Vector3 mSpeed = Vector3.zero;
		private Shader mShader;
		private Vector2 mScaleBase = Vector2.one;
		private Math.MinMaxFloat mScaleFromTo;
		private Math.MinMaxColor mColorFromTo;

		private float mLife = 30f;
		private float mLifeLength = 30f;
		private bool mHitGround = false;
		private Collision.PhysPoint mPhysPoint;

		//------------------
		public void init()
		{
			// Must run before setParam, which uses mPhysPoint. The point object starts inactive
			// and is switched on only for HitGround particles.
			GameObject pointObj = new GameObject("ParticlePoint");
			pointObj.hideFlags = HideFlags.HideInHierarchy;
			pointObj.transform.position = transform.position;
			mPhysPoint = pointObj.AddComponent<Collision.PhysPoint>();
			pointObj.SetActive(false);
		}

		//------------------
		public void setParam(CreateArgs args)
		{
            ParticleMgr.ImageInfo info = ParticleMgr.getImageInfo(args.ImageIndex);

			loadImage (info.Path, info.Num, info.Center);

			mShader = ShaderMgr.getShader (args.ShaderType);

			mFriction = args.Friction.getValue ();
			mReflect = args.Reflect.getValue ();
			mSpeed = args.Speed.getValue ();
			mLife = args.Life.getValue ();
			mLifeLength = mLife;

			mHitGround = args.HitGround;

			DrawAngle = args.Angle.getValue ();
			DrawOrder = (int)args.Order.getValue ();
			mScaleBase = args.Scale.getValueKeepScale ();
			mScaleFromTo = args.ScaleFromTo;
			DrawScale = mScaleBase * mScaleFromTo.getValue (0);
			mColorFromTo = args.ColorFromTo;
			DrawColor = mColorFromTo.getValue(0);

			var posVec = args.Position.getValue();
			if (mHitGround)
			{
				mPhysPoint.transform.position = posVec;
				// The point body's gravity is positive downward, the particle's negative.
				mPhysPoint.Gravity = -args.Gravity.getValue();
				mPhysPoint.Speed = mSpeed;
				mPhysPoint.gameObject.SetActive(true);
			}
			else
			{
				Position = posVec;
				mGravity = args.Gravity.getValue();
				mPhysPoint.gameObject.SetActive(false);
			}
		}
		
		//--------------------------------
		public override void Start(){
			base.Start ();
			// Kept hidden until LateUpdate has a shader and has run a live frame.
			mMeshRenderer.enabled = false;
			mMeshRenderer.material.shader = null;
			
		}
		//--------------------------------
		public override void LateUpdate(){
			base.LateUpdate ();
			
			if(mShader == null ){
				return;
			}

			// 後で結局代入されるのすでにシェーダー設定されてるかどうか関係なくいけるわ
			if (!mMeshRenderer.enabled)
			{
				mMeshRenderer.material.shader = mShader;
			}

			// Fraction of life used, 0 on the first frame: with Life 30 and 15 left, it is 0.5.
			float per = 1.0f - (mLife / mLifeLength);
			DrawScale = mScaleBase * mScaleFromTo.getValue(per);
			DrawColor = mColorFromTo.getValue(per);

			// Post-decrement: with Life 30 the particle runs 31 live frames and is switched off on
			// the 32nd. Emit looks for inactive objects to reuse, and the disabled renderer makes
			// the next emission reapply the shader.
			if (mLife-- < 0)
			{
				if (mHitGround)
				{
					mPhysPoint.gameObject.SetActive(false);
				}
				gameObject.SetActive(false);
				mShader = null;
				mMeshRenderer.enabled = false;
			}
			else
			{
				if (!mHitGround) {
					// Gravity is applied before friction: from speed.y 0 with gravity -0.98 and
					// friction 0.9, speed.y is -0.882 after one frame.
					mSpeed.y += mGravity;
					mSpeed *= mFriction;
					Position += mSpeed;
				} else {
					Position = mPhysPoint.getPosition();
				}
				mMeshRenderer.enabled = true;
			}
		}
	}
	
	
}
