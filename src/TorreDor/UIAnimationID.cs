/*
 * Identifies UI animations such as flying stars, hearts, banners and items. Numbering starts at
 * one, so zero names no member, and the three star values run 1 to 3 in order.
 */
namespace TorreDor {
	public enum UIAnimationID {
		STAGE_FLY_STAR_1 = 1,
		STAGE_FLY_STAR_2 = 2,
		STAGE_FLY_STAR_3 = 3,
		APP_FLY_HEART = 4,
		STAGE_FLY_BANNER = 5,
		STAGE_FLY_ITEM = 6,
		STAGE_CHANGE_ALL_COLOR = 7,
		STAGE_COMPANION_FLY_HEAD = 8,
		STAGE_FLY_ITEM_EXCEPT_OBJECTIVE = 9,
	}
}
