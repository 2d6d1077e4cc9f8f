/*
 * Shared tuning values in grid-local units, state names that double as Spine clip names for
 * non-idle states, and pet type ids.
 */
using UnityEngine;

public class CharacterConstants
{
	public static float DROP_LIMIT_RADIUS = 60;
	public static float BIG_CHARACTER_HEIGHT = 200;
	public static float BIG_CHARACTER_WIDTH = 200;
	public static float ORDER_IN_LAYER_STEP = 20;
	public static float GRID_HEIGHT = 100;
	public static float GRID_WIDTH = 200;
	public static float DROP_SPEED = 4;
	/// <summary>
	/// Negative on purpose. Release code uses its absolute value as the stacking tolerance, or uses
	/// it directly as a lower bound on how far below a stack spot a pet may be.
	/// </summary>
	public static float PILE_UP_DISTANCE = -20;


	public static string STATE_IDLE = "idle";
	public static string STATE_DROP = "drop";
	public static string STATE_CLAMP = "clamp";
	public static string STATE_WALK = "walk";
	public static string STATE_PLAY = "play";


	/*动物的id数值+1000*n的倍数，n=0,1,2,3,4...*/
	public static int CHARACTER_TYPE_ID_BEAR = 1000;
	public static int CHARACTER_TYPE_ID_DRAGON = 2000;
	public static int CHARACTER_TYPE_ID_PENGUIN = 3000;
	public static int CHARACTER_TYPE_ID_PIG = 4000;
	public static int CHARACTER_TYPE_ID_CAT = 5000;
	public static int CHAEACTER_TYPE_ID_SPECIAL = 6000;

	public static int CHARACTER_NUM_LIMIT = 1000;

	public static int CHARACTER_DEFAULT_ID_PENGUIN = 3001;

}
