/*
 * Bundles the settings for one ParticleMgr.Emit call as MinMax ranges, which
 * ParticleElement.setParam samples once per particle; the constructor sets every field to a
 * default.
 */
using System;
using UnityEngine;
using MelbeFen.Graphic;

namespace MelbeFen.Particle
{
	public class CreateArgs
	{
		public ShaderMgr.ShaderTypeId ShaderType { get; set; }
		public int ImageIndex { get; set; }

		public Math.MinMaxVector3 Position { get; set; }

		public Math.MinMaxFloat Order { get; set; }

		public Math.MinMaxFloat Angle { get; set; }

		public Math.MinMaxFloat Gravity { get; set; }

		public Math.MinMaxFloat Friction { get; set; }

		public Math.MinMaxFloat Reflect { get; set; }

		public Math.MinMaxVector3 Speed { get; set; }

		public Math.MinMaxVector3 Scale { get; set; }

		public Math.MinMaxFloat ScaleFromTo { get; set; }

		public Math.MinMaxColor ColorFromTo { get; set; }

		public Math.MinMaxFloat Life { get; set; }

		public bool HitGround { get; set; }

		public CreateArgs()
		{
			ShaderType = ShaderMgr.ShaderTypeId.cNormal;
			// -1 is no registered image, so a caller must set a registered index before emitting;
			// getImageInfo would throw on -1.
			ImageIndex = -1;
			Position = new Math.MinMaxVector3(Vector3.zero);

			Order = new Math.MinMaxFloat(0.0f);

			Angle = new Math.MinMaxFloat(0.0f);

			// Per frame, gravity is added to speed.y, then speed is multiplied by Friction, so 1.0
			// means no slowdown. Life counts frames.
			Gravity = new Math.MinMaxFloat(-0.98f);

			Friction = new Math.MinMaxFloat(1.0f);

			Reflect = new Math.MinMaxFloat(1.0f);

			Speed = new Math.MinMaxVector3(Vector3.zero);

			Scale = new Math.MinMaxVector3(Vector3.one);

			ScaleFromTo = new Math.MinMaxFloat(1.0f);

			ColorFromTo = new Math.MinMaxColor(Color.white);

			Life = new Math.MinMaxFloat(30f);

			HitGround = false;
		}
	}
}
