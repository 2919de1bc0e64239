/*
 * A player character whose Update turns input into motions. Attack motions chain from Attack0 to
 * Attack4 while a B press is buffered. Any other motion handles jumping, dropping, walking,
 * dashing, air steering and starting Attack0. A second pass gives Walk and Dash their ground
 * speed, and the motion index is saved so the next frame can detect a change.
 */
using MelbeFen;
using MelbeFen.Collision;
using static MelbeFen.Device.Keyboard;
using MelbeFen.Graphic;
using static MelbeFen.Math;
using MelbeFen.Object;
using MelbeFen.Particle;
using MelbeFen.Util;
using System;
using UnityEngine;

public class Ryuzetu : PlayerBase {
	/// <summary>
	/// Buffered combo input: set by a B press, kept while the motion stays the same, and cleared on
	/// the first frame whose motion index differs from mPreMotion.
	/// </summary>
	bool mIsReserveNextAttack;
	int mPreMotion = -1;

	public Ryuzetu() {
	}

	public override void Start() {
		base.Start();
		using(new ScopedStopWatch("Ryuzetu")) {
			this.loadDoll("Ryuzetu");
		}

		mCollisionPointOffset = new UnityEngine.Vector3(0, 65, 0);
		mCollision = new CollisionBase(mCollisionPoint.getPosition(), 48);
		mCollision.Parent = this.gameObject;
	}

	public override void Update() {
		base.Update();

		if( mPreMotion != getMotion() ) {
			mIsReserveNextAttack = false;
		}

		if( mCollisionPoint.isAir() ) {
			// In the air, horizontal speed is zeroed every frame, so sideways air movement comes
			// from the MoveHorizon values set below.
			mCollisionPoint.Speed.x = 0;
		}

		if( mInput.isTrig(Key.B)) {
			mIsReserveNextAttack = true;
		}

		switch( getMotionName() ) {
		case "Attack0":
			if(mIsReserveNextAttack) {
				this.changeOtherMotion("Attack1", 0, 2f);
			}

			if( this.isEndMotion()){
				this.changeOtherMotion("Stand0", 0);
			}
			break;
		case "Attack1":
			if(mIsReserveNextAttack) {
				this.changeOtherMotion("Attack2", 0, 2f);
			}

			if(this.isEndMotion()) {
				this.changeOtherMotion("Stand1", 0);
			}
			break;
		case "Attack2":
			if(mIsReserveNextAttack) {
				this.changeOtherMotion("Attack3", 0, 2f);
			}

			if(this.isEndMotion()) {
				this.changeOtherMotion("Stand1", 0);
			}
			break;
		case "Attack3":
			if(mIsReserveNextAttack) {
				this.changeOtherMotion("Attack4", 0, 2f);
			}

			if(this.isEndMotion()) {
				this.changeOtherMotion("Stand1", 0);
			}
			break;
		case "Attack4":
			//何もしない
			if(this.isEndMotion()) {
				this.changeOtherMotion("Stand0", 0);
			}
			break;
		default:
			// IsFall is reset on every frame that reaches this branch, so it is set only on a
			// frame where a jump press comes with DOWN held.
			mCollisionPoint.IsFall = false;
			if(mInput.isTrig(Key.A) || mInput.isTrig(Key.UP)) {
				if(mInput.isOn(Key.DOWN)) {
					mCollisionPoint.IsFall= true;
				} else {
					mCollisionPoint.Speed.y = 20;
					this.changeOtherMotion("JumpUp", 0);
				}
			}else{
				if( !this.isAir() ) {
					if(mInput.isOn(Key.RIGHT)) {
						Frip = 1;
						if(IsDash) {
							this.changeOtherMotion("Dash", 0);
						} else {
							this.changeOtherMotion("Walk", 0);
						}
					} else if(mInput.isOn(Key.LEFT)) {
						Frip = -1;
						if(IsDash) {
							this.changeOtherMotion("Dash", 0);
						} else {
							this.changeOtherMotion("Walk", 0);
						}
					} else {
						// Releasing the direction halves MoveHorizon each frame, for example 12,
						// 6, 3, 1.5, rather than stopping at once.
						mCollisionPoint.MoveHorizon *= 0.5f;
						if(!getMotionName().StartsWith("Stand")) {
							this.changeOtherMotion("Stand0", 0);
						}
					}
				}else{
					if(mInput.isOn(Key.RIGHT)) {
						Frip = 1;
						if(IsDash) {
							// MoveHorizon has the opposite sign to Frip, so moving right is
							// negative. Air speeds are 4, or 9 when dashing, against 7 and 12 on
							// the ground.
							mCollisionPoint.MoveHorizon = -9;
						}else{
							mCollisionPoint.MoveHorizon = -4;
						}
					}else if(mInput.isOn(Key.LEFT)) {
						Frip = -1;
						if(IsDash) {
							mCollisionPoint.MoveHorizon = 9;
						} else {
							mCollisionPoint.MoveHorizon = 4;
						}
					}else{
						mCollisionPoint.MoveHorizon *= 0.5f;
					}
					if( mCollisionPoint.Speed.y > 0) {
						this.changeOtherMotion("JumpUp", 0);
					}else{
						this.changeOtherMotion("JumpDown", 0);
					}
				}

				if(mInput.isTrig(Key.B)) {
					this.changeMotion("Attack0", 0);
				}
			}
			break;
		}

		switch( getMotionName() ) {
		case "Walk":
			if(!isChangingMotion()) {
				mCollisionPoint.MoveHorizon = -7 * Frip;
			}
			break;
		case "Dash":
			if(!isChangingMotion()) {
				mCollisionPoint.MoveHorizon = -12 * Frip;
			}
			break;
		}
		mPreMotion = getMotion();
	}
}
