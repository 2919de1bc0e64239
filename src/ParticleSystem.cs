/*
 * Registers five sprite images (circle, fluid, gradient, ring, light) with the particle manager,
 * each with its pixel size, and then initializes the manager. The Type_ constants 0 to 4 follow
 * the same order as the registrations.
 */
using UnityEngine;

public class ParticleSystem
{
	public const int Type_Circle = 0;
	public const int Type_Fluid = 1;
	public const int Type_Grad = 2;
	public const int Type_Ring = 3;
	public const int Type_Light = 4;

	/// <summary>
	/// Must run before any particle is used; the game root calls it in Awake.
	/// </summary>
	public static void Initialize()
    {
        MelbeFen.Particle.ParticleMgr.registImageInfo(
			new MelbeFen.Particle.ParticleMgr.ImageInfo("Circle.spr", 1, new Vector2(16, 16)));
		MelbeFen.Particle.ParticleMgr.registImageInfo(
			new MelbeFen.Particle.ParticleMgr.ImageInfo("Fluid.spr", 1, new Vector2(67, 62)));
		MelbeFen.Particle.ParticleMgr.registImageInfo(
			new MelbeFen.Particle.ParticleMgr.ImageInfo("Grad.spr", 1, new Vector2(67, 62)));
		MelbeFen.Particle.ParticleMgr.registImageInfo(
			new MelbeFen.Particle.ParticleMgr.ImageInfo("Ring.spr", 1, new Vector2(100, 100)));
		MelbeFen.Particle.ParticleMgr.registImageInfo(
			new MelbeFen.Particle.ParticleMgr.ImageInfo("Light.spr", 1, new Vector2(48, 48)));

        // Comes after all five registrations, so they are in place when the manager initializes.
        MelbeFen.Particle.ParticleMgr.Initialize();
	}
}
