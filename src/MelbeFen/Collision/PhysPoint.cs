/*
 * Uses the base point physics unchanged.
 */
using UnityEngine;

namespace MelbeFen.Collision
{
	public class PhysPoint : CollisionPointBase
	{
	}
}
