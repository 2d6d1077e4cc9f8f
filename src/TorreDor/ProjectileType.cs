/*
 * Selects the projectile kind; Hand is zero, so it is what an unset field holds.
 */
namespace TorreDor {
	public enum ProjectileType {
		Hand = 0,
		Rocket = 1,
		Clamp = 2,
	}
}
