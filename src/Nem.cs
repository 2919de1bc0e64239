/*
 * Drives a player character: Start loads its model, sounds, a beam sprite effect, a magic-circle
 * object and a collision circle, and Update runs once per frame as a state machine keyed on the
 * current motion name. Within Update, damage motions wait to end, attack motions (a five-step
 * combo and a dash attack) fire sounds, hitboxes and projectiles on specific keyframes, and idle
 * motions read input for walking, jumping and starting attacks. A last switch sets horizontal
 * movement for the resulting motion. Horizontal values are multiplied by Frip, so one set of
 * numbers serves both facings; pressing Right sets Frip to 1 and produces negative MoveHorizon
 * values.
 */
using MelbeFen;
using MelbeFen.Device;
using MelbeFen.Object;
using UnityEngine;
using System;

/// <summary>
/// Player subclass whose per-frame behaviour depends on the motion chosen in the previous frame
/// plus the motion index saved in mPreMotion.
/// </summary>
public class Nem : PlayerBase {
    /// <summary>
    /// Single reusable beam sprite, repositioned and re-shown for each combo swing by
    /// createBeamEffect_ and hidden again by its animation-end callback.
    /// </summary>
    private SpriteAnimObject mBeamEffect = null;
    /// <summary>
    /// Circle object placed while Attack4 is being held and then fired at keyframe 8.
    /// </summary>
    private NemMagicCircle mMagicCircle = null;

    public Nem() : base() {
    }

    /// <summary>
    /// The base Start runs first, before any loading.
    /// </summary>
    public override void Start() {
        base.Start();

        // The using block scopes the stopwatch to the doll load alone, so it is disposed as soon
        // as loading finishes.
        using (new MelbeFen.Util.ScopedStopWatch("Nem")) {
            base.loadDoll("Nem");
        }

        mCollisionPointOffset = new Vector3(0.0f, 65.0f, 0.0f);

        // Each key given here is the name that playSound uses later in Update.
        base.loadSound("Swing00", "Eodem/Sound/Swing00");
        base.loadSound("Swing01", "Eodem/Sound/Swing01");
        base.loadSound("Swing02", "Eodem/Sound/Swing02");
        base.loadSound("Swing03", "Eodem/Sound/Swing03");
        base.loadSound("Swing04", "Eodem/Sound/Swing04");
        base.loadSound("Beam", "Eodem/Sound/Nem/Beam");
        base.loadSound("Canon", "Eodem/Sound/Nem/Canon");

        // The effect starts inactive and switches itself off when its animation ends, so it shows
        // only for the one swing that activated it.
        GameObject obj = new GameObject("BeamEffect");
        mBeamEffect = obj.AddComponent<SpriteAnimObject>();
        mBeamEffect.ShaderType = MelbeFen.Graphic.ShaderMgr.ShaderTypeId.Add;
        mBeamEffect.loadImage("data/Doll/Nem/image/MagicLine.spr", 4, new Vector2(17.0f, 27.0f));
        mBeamEffect.gameObject.SetActive(false);
        mBeamEffect.AnimEndCallBack = (self) => {
            self.gameObject.SetActive(false);
        };

        obj = new GameObject("MagicCircle");
        mMagicCircle = obj.AddComponent<NemMagicCircle>();
        mMagicCircle.gameObject.SetActive(false);

        // Collision circle of radius 48 centred on the collision point. It is created after the
        // offset above has been assigned.
        mCollision = new MelbeFen.Collision.CollisionBase(mCollisionPoint.getPosition(), 48.0f);
        mCollision.Parent = gameObject;
    }

    /// <summary>
    /// Shows the beam sprite for combo step idx (0 to 4). Each step has its own offset from body
    /// part 10 and its own draw angle. The offset's x is multiplied by Frip, and when Frip is not 1
    /// the angle goes through reverseAngle. Example: idx 0 with Frip -1 gives an offset of (30, 10)
    /// and the angle reverseAngle(-10). Any other idx leaves the effect at part 10 with its
    /// previous angle.
    /// </summary>
    private void createBeamEffect_(int idx) {
        mBeamEffect.gameObject.SetActive(true);
        mBeamEffect.Position = getPartPos(10);
        mBeamEffect.DrawScale = new Vector3(1.5f, 0.7f);
        switch (idx) {
        case 0: mBeamEffect.Position = getPartPos(10) + new Vector2(Frip * -30, 10.0f); break;
        case 1: mBeamEffect.Position = getPartPos(10) + new Vector2(Frip *   0, -10.0f); break;
        case 2: mBeamEffect.Position = getPartPos(10) + new Vector2(Frip * -40, -30.0f); break;
        case 3: mBeamEffect.Position = getPartPos(10) + new Vector2(Frip * -10,  10.0f); break;
        case 4: mBeamEffect.Position = getPartPos(10) + new Vector2(Frip * -25, -15.0f); break;
        }
        // Draws 1000 above the doll's own order so the effect appears in front of the character.
        mBeamEffect.DrawOrder = DollOrder + 1000;
        switch (idx) {
        case 0: mBeamEffect.DrawAngle = (Frip == 1) ? -10.0f : MelbeFen.Math.reverseAngle(-10.0f); break;
        case 1: mBeamEffect.DrawAngle = (Frip == 1) ? 200.0f : MelbeFen.Math.reverseAngle(200.0f); break;
        case 2: mBeamEffect.DrawAngle = (Frip == 1) ? 80.0f : MelbeFen.Math.reverseAngle(80.0f); break;
        case 3: mBeamEffect.DrawAngle = (Frip == 1) ? -60.0f: MelbeFen.Math.reverseAngle(-60.0f); break;
        case 4: mBeamEffect.DrawAngle = (Frip == 1) ? 160.0f: MelbeFen.Math.reverseAngle(160.0f); break;
        }
    }

    /// <summary>
    /// Motion index seen at the end of the previous Update. A mismatch at the start of the frame
    /// means the motion changed in between.
    /// </summary>
    private int mPreMotion = -1;
    /// <summary>
    /// Buffers an Attack press made during a combo step so the next step can start once keyframe 3
    /// is reached. It is cleared whenever the motion changes, so one press advances the combo by at
    /// most one step.
    /// </summary>
    private bool mIsReserveNextAttack = false;
    public override void Update() {
        base.Update();

        // Runs before any input is read. This way a press buffered for the previous motion cannot
        // carry into the new one.
        if (mPreMotion != getMotion()) mIsReserveNextAttack = false;

        // Any horizontal speed is dropped while airborne. Air movement then comes from
        // MoveHorizon, set further down.
        if (mCollisionPoint.isAir()) mCollisionPoint.Speed.x = 0.0f;
        // Damage motions ignore all input until they end and then return to Stand0.
        if (isDamageMotion_()) {
            if (isEndMotion()) changeOtherMotion("Stand0");
        } else {
            // True only when the held direction key matches the current facing. The combo steps
            // use it to choose a larger or smaller lunge.
            bool isWalk = false;
            if (Frip > 0 && mInput.isOn(Keyboard.Key.Right)) isWalk = true;
            if (Frip < 0 && mInput.isOn(Keyboard.Key.Left)) isWalk = true;

            // Any Attack press is recorded, whatever the motion. It only has an effect in the
            // combo cases below, which check it from keyframe 3 on.
            if (mInput.isTrig(Keyboard.Key.Attack)) mIsReserveNextAttack = true;

            // Set back to false by the default case. That sends every non-attack motion to the
            // movement and jump code further down.
            bool isActionMotion = true;
            switch (getMotionName()) {
            case "TestEnemyPress":
            case "TestEnemyZutuki":
                break;
            case "DownFront":
            case "DownBack":
                // When the motion ends, it is restarted at its second-to-last key. The downed pose
                // therefore loops on its final keys until something else changes the motion, with
                // invincibility reapplied every frame.
                if (isEndMotion()) changeMotion(getMotion(), getKeyLength() - 2);
                Invincible = true;
                break;
            case "DashAttack":
                if (isEndMotion()) changeOtherMotion("Stand1");
                switch (getKeyframe()) {
                case 5:
                    if (isKeyFrame()) {
                        playSound("Swing01");
                    }
                    break;
                case 7:
                    if (isKeyFrame()) {
                        playSound("Beam");
                        // Fires five beams in a fan. Their vertical speed is 10 - 15 * (angleIdx /
                        // 5), which gives 10, 7, 4, 1 and -2. They spawn 80 behind the collision
                        // point along Frip and 128 above it (64 plus 64).
                        for (int angleIdx = 0; angleIdx < 5; angleIdx++) {
                            Vector2 pos = new Vector2(mCollisionPoint.getPosition().x - Frip * 80, mCollisionPoint.getPosition().y + 64.0f);
                            GameObject obj = new GameObject();
                            obj.transform.position = pos + new Vector2(0.0f, 64.0f);
                            NemBeam beam = obj.AddComponent<NemBeam>();
                            beam.Speed = new Vector3(Frip * -20, 10.0f - 15.0f * (angleIdx / 5.0f));
                        }
                    }
                    break;
                }
                break;
            case "Attack0":
                // Moves to the next combo step as soon as keyframe 3 or later is reached with a
                // buffered press. Otherwise the motion plays out and returns to a stand motion.
                if (getKeyframe() >= 3 && mIsReserveNextAttack) {
                    changeOtherMotion("Attack1");
                }

                if (isEndMotion()) changeOtherMotion("Stand0");
                switch (getKeyframe()) {
                // Keyframe 1 gives a small step of Frip * -1 with the swing sound.
                case 1:
                    if (isKeyFrame()) {
                        mCollisionPoint.MoveHorizon = Frip * -1.0f;
                        if (isKeyFrame()) {
                            playSound("Swing00");
                        }
                    }
                    break;
                // Keyframe 2 is the hit. It shows the beam effect, applies the lunge, creates a
                // damage area 80 behind and 64 above the collision point, and launches a straight
                // beam from that same point.
                case 2:
                    if (isKeyFrame()) {
                        createBeamEffect_(0);
                        playSound("Beam");
                        // The lunge is -10 times Frip, or -30 when the player is holding toward
                        // the facing direction.
                        mCollisionPoint.MoveHorizon = Frip * (!isWalk ? -10 : -30);
                        Vector2 pos = new Vector2(mCollisionPoint.getPosition().x - Frip * 80, mCollisionPoint.getPosition().y + 64.0f);
                        damageCollision_(pos, 30.0f, 30.0f, new Vector2(5.0f, 5.0f));
                        GameObject obj = new GameObject();
                        obj.transform.position = pos;
                        NemBeam beam = obj.AddComponent<NemBeam>();
                        beam.Speed = new Vector3(Frip * -20, 0.0f);
                    }
                    break;
                case 3:
                    if (isKeyFrame()) {
                        mCollisionPoint.MoveHorizon = Frip * -1.0f;
                    }
                    break;
                }

                break;
            case "Attack1":
                if (getKeyframe() >= 3 && mIsReserveNextAttack) {
                    changeOtherMotion("Attack2");
                }

                if (isEndMotion()) changeOtherMotion("Stand1");
                switch (getKeyframe()) {
                case 1:
                    if (isKeyFrame()) {
                        mCollisionPoint.MoveHorizon = Frip * -1.0f;
                        if (isKeyFrame()) {
                            playSound("Swing00");
                        }
                    }
                    break;
                case 2:
                    if (isKeyFrame()) {
                        createBeamEffect_(1);
                        playSound("Beam");
                        // This step lunges less: no movement when standing, or -5 times Frip while
                        // walking.
                        mCollisionPoint.MoveHorizon = Frip * (!isWalk ? 0 : -5);
                        Vector2 pos = new Vector2(mCollisionPoint.getPosition().x - Frip * 80, mCollisionPoint.getPosition().y + 64.0f);
                        damageCollision_(pos, 30.0f, 30.0f, new Vector2(5.0f, 5.0f));
                        GameObject obj = new GameObject();
                        obj.transform.position = pos;
                        NemBeam beam = obj.AddComponent<NemBeam>();
                        beam.Speed = new Vector3(Frip * -20, -1.0f);
                    }
                    break;
                case 3:
                    if (isKeyFrame()) {
                        mCollisionPoint.MoveHorizon = Frip * -1.0f;
                    }
                    break;
                }

                break;
            case "Attack2":
                if (getKeyframe() >= 3 && mIsReserveNextAttack) {
                    changeOtherMotion("Attack3");
                }

                if (isEndMotion()) changeOtherMotion("Stand1");
                switch (getKeyframe()) {
                case 1:
                    if (isKeyFrame()) {
                        mCollisionPoint.MoveHorizon = Frip * -1.0f;
                        if (isKeyFrame()) {
                            playSound("Swing00");
                        }
                    }
                    break;
                case 2:
                    if (isKeyFrame()) {
                        createBeamEffect_(2);
                        playSound("Beam");
                        // Both branches give 5, so this step moves the same way whether or not the
                        // player is walking.
                        mCollisionPoint.MoveHorizon = Frip * (!isWalk ? 5 : 5);
                        Vector2 pos = new Vector2(mCollisionPoint.getPosition().x - Frip * 80, mCollisionPoint.getPosition().y + 64.0f);
                        damageCollision_(pos, 30.0f, 30.0f, new Vector2(5.0f, 5.0f));
                        GameObject obj = new GameObject();
                        obj.transform.position = pos;
                        NemBeam beam = obj.AddComponent<NemBeam>();
                        // This beam is given an upward vertical speed of 10, unlike the flat beams
                        // of the other steps.
                        beam.Speed = new Vector3(Frip * -20, 10.0f);
                    }
                    break;
                case 3:
                    if (isKeyFrame()) {
                        mCollisionPoint.MoveHorizon = Frip * -1.0f;
                    }
                    break;
                }

                break;
            case "Attack3":
                if (getKeyframe() >= 3 && mIsReserveNextAttack) {
                    changeOtherMotion("Attack4");
                }

                if (isEndMotion()) changeOtherMotion("Stand1");
                switch (getKeyframe()) {
                case 1:
                    if (isKeyFrame()) {
                        mCollisionPoint.MoveHorizon = Frip * -1.0f;
                        if (isKeyFrame()) {
                            playSound("Swing00");
                        }
                    }
                    break;
                case 2:
                    if (isKeyFrame()) {
                        createBeamEffect_(3);
                        playSound("Beam");
                        mCollisionPoint.MoveHorizon = Frip * (!isWalk ? 0 : -5);
                        Vector2 pos = new Vector2(mCollisionPoint.getPosition().x - Frip * 80, mCollisionPoint.getPosition().y + 64.0f);
                        damageCollision_(pos, 30.0f, 30.0f, new Vector2(5.0f, 5.0f));
                        GameObject obj = new GameObject();
                        // The projectile spawns 30 above the damage area rather than at its
                        // centre.
                        obj.transform.position = pos + new Vector2(0.0f, 30.0f);
                        NemBeam beam = obj.AddComponent<NemBeam>();
                        beam.Speed = new Vector3(Frip * -20, 0.0f);
                    }
                    break;
                case 3:
                    if (isKeyFrame()) {
                        mCollisionPoint.MoveHorizon = Frip * -1.0f;
                    }
                    break;
                }

                break;
            // Final combo step. It has no buffered follow-up and returns to Stand0 when it ends.
            case "Attack4":
                if (isEndMotion()) changeOtherMotion("Stand0");
                // The circle is placed at part 10, shifted 30 along Frip, during keyframes 5 and
                // 6.
                if (4 < getKeyframe() && getKeyframe() < 7) {
                    mMagicCircle.setActive(getPartPos(10) - new Vector2(Frip * 30, 0.0f));
                }
                // During keyframes 4 and 5, holding Attack restarts the motion at keyframe 4, so
                // the pose loops for as long as the key is held. Releasing it places the circle
                // and jumps straight to keyframe 6.
                if (4 <= getKeyframe() && getKeyframe() < 6) {
                    if (mInput.isOn(Keyboard.Key.Attack)) {
                        changeMotion("Attack4", 4);
                    } else {
                        mMagicCircle.setActive(getPartPos(10) - new Vector2(Frip * 30, 0.0f));
                        changeMotion("Attack4", 6);
                    }
                }
                switch (getKeyframe()) {
                case 1:
                    if (isKeyFrame()) {
                        mCollisionPoint.MoveHorizon = Frip * -1.0f;
                        if (isKeyFrame()) {
                            playSound("Swing00");
                        }
                    }
                    break;
                case 2:
                    if (isKeyFrame()) {
                        createBeamEffect_(4);
                        playSound("Beam");
                        mCollisionPoint.MoveHorizon = Frip * (!isWalk ? -15 : -20);
                        Vector2 pos = new Vector2(mCollisionPoint.getPosition().x - Frip * 80, mCollisionPoint.getPosition().y + 64.0f);
                        damageCollision_(pos, 30.0f, 30.0f, new Vector2(5.0f, 5.0f));
                        GameObject obj = new GameObject();
                        obj.transform.position = pos;
                        NemBeam beam = obj.AddComponent<NemBeam>();
                        beam.Speed = new Vector3(Frip * -20, 0.0f);
                    }
                    break;
                case 3:
                    if (isKeyFrame()) {
                        mCollisionPoint.MoveHorizon = Frip * -1.0f;
                    }
                    break;
                // Keyframe 8 is the release: the circle fires in the facing direction, the camera
                // shakes, and five beams fan out with the same speeds as the dash attack (10, 7,
                // 4, 1, -2) but without the extra 64 height.
                case 8:
                    if (isKeyFrame()) {
                        mMagicCircle.emit(Frip);
                        CameraSetting.setQuake(10.0f, 0.5f);
                        playSound("Canon");
                        for (int angleIdx = 0; angleIdx < 5; angleIdx++) {
                            Vector2 pos = new Vector2(mCollisionPoint.getPosition().x - Frip * 80, mCollisionPoint.getPosition().y + 64.0f);
                            GameObject obj = new GameObject();
                            obj.transform.position = pos;
                            NemBeam beam = obj.AddComponent<NemBeam>();
                            beam.Speed = new Vector3(Frip * -20, 10.0f - 15.0f * (angleIdx / 5.0f));
                        }
                    }
                    break;
                }
                break;
            default:
                isActionMotion = false;
                break;
            }

            // Reached only by motions not named in the switch above, such as stand, walk, dash and
            // the jump motions.
            if (!isActionMotion) {
                // Cleared every frame, so IsFall stays true only during the frame in which Down
                // and Jump/Up are pressed together.
                mCollisionPoint.IsFall = false;
                if (mInput.isTrig(Keyboard.Key.Jump) || mInput.isTrig(Keyboard.Key.Up)) {
                    // Holding Down while pressing Jump or Up sets IsFall instead of jumping.
                    if (mInput.isOn(Keyboard.Key.Down)) {
                        mCollisionPoint.IsFall = true;
                    } else {
                        // 大ジャンプ
                        doJump(20.0f);
                        changeOtherMotion("JumpUp");
                    }
                } else {
                    // 地面にいる
                    if (!isAir()) {
                        if (mInput.isOn(Keyboard.Key.Right)) {
                            Frip = 1;
                            // 歩き/走り
                            if (IsDash) {
                                changeOtherMotion("Dash");
                            } else {
                                changeOtherMotion("Walk");
                            }
                        } else if (mInput.isOn(Keyboard.Key.Left)) {
                            Frip = -1;
                            // 歩き/走り
                            if (IsDash) {
                                changeOtherMotion("Dash");
                            } else {
                                changeOtherMotion("Walk");
                            }
                        } else if (!getMotionName().StartsWith("Stand")) {
                            changeOtherMotion("Stand0");
                        }
                    } else {
                        // In the air, steering sets MoveHorizon directly: 6, or 9 while dashing,
                        // with the sign opposite to Frip. With no key held the value is halved
                        // each frame, for example 9 to 4.5 to 2.25.
                        if (mInput.isOn(Keyboard.Key.Right)) {
                            Frip = 1;
                            // 歩き/走り
                            if (IsDash) {
                                mCollisionPoint.MoveHorizon = -9.0f;
                            } else {
                                mCollisionPoint.MoveHorizon = -6.0f;
                            }
                        } else if (mInput.isOn(Keyboard.Key.Left)) {
                            Frip = -1;
                            // 歩き/走り
                            if (IsDash) {
                                mCollisionPoint.MoveHorizon = 9.0f;
                            } else {
                                mCollisionPoint.MoveHorizon = 6.0f;
                            }
                        } else {
                            mCollisionPoint.MoveHorizon *= 0.5f;
                        }

                        // Chooses the jump pose from the sign of the vertical speed. Zero counts
                        // as falling.
                        if (mCollisionPoint.Speed.y > 0.0f) {
                            changeOtherMotion("JumpUp");
                        } else {
                            changeOtherMotion("JumpDown");
                        }
                    }

                    // 攻撃
                    if (mInput.isTrig(Keyboard.Key.Attack) && !isAir()) {
                        if (IsDash) {
                            changeMotion("DashAttack");
                        } else {
                            changeMotion("Attack0");
                        }
                    }
                }
            }
        }

        // Runs every frame for every motion, including damage and attack motions, after any motion
        // change made above.
        switch (getMotionName()) {
        case "Walk":
            // Walk and Dash apply their fixed speeds only once any motion transition has finished.
            if (!isChangingMotion()) mCollisionPoint.MoveHorizon = Frip * -7.0f;
            break;
        case "Dash":
            if (!isChangingMotion()) mCollisionPoint.MoveHorizon = Frip * -12.0f;
            break;
        case "DamageSmallFront":
            // Small-damage motions apply a knockback of magnitude 2, with a sign that depends on
            // the front or back variant.
            if (!isChangingMotion()) mCollisionPoint.MoveHorizon = Frip * 2.0f;
            break;
        case "DamageSmallBack":
            if (!isChangingMotion()) mCollisionPoint.MoveHorizon = -Frip * 2.0f;
            break;
        // The jump motions keep the value set by air steering above.
        case "JumpUp": break;
        case "JumpDown": break;
        default:
            // Any other motion halves the horizontal movement each frame. An attack lunge of -30,
            // for example, decays to -15 and then -7.5.
            mCollisionPoint.MoveHorizon *= 0.5f;
            break;
        }
        // Saved last, so the next Update can tell whether the motion changed during this frame or
        // before it.
        mPreMotion = getMotion();
    }
}
