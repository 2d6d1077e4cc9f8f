/*
 * Uses the same five names and letters as CountDownBombTypeID, held as separate static readonly
 * fields.
 */
namespace TorreDor
{
	public class CountDownStoneBombTypeID
	{
		public static readonly string Bullet = "a";
		public static readonly string Bomb = "b";
		public static readonly string TriBullet = "c";
		public static readonly string Rainbow = "d";
		public static readonly string StarBullet = "e";
	}
}
