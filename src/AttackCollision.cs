using MelbeFen.Collision;
using UnityEngine;

/// <summary>
/// 攻撃判定 (円) とその威力.
/// </summary>
public class AttackCollision : CollisionBase {
	public float Damage;

	public AttackCollision(float damage, Vector3 pos, float size) : base(pos, size) {
		Damage = damage;
	}
}
