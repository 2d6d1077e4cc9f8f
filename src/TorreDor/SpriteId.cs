/*
 * Collects the sprite names for board items, fields, gems, covers, map nodes and companions as
 * string constants. Some are complete names. Others, marked by a trailing underscore and often an
 * inline comment, are prefixes that take an appended number, letter, color or direction, as the
 * block comment describes. Several constants equal another constant plus such a suffix. All are
 * const, so their values are copied into each place that uses them at compile time.
 */
using System;

namespace TorreDor
{
	public class SpriteId
    {
		/*How to define a sprite name?
		 * BOARD_ITEM : poper name
		 * Single sprite then use "BOARD_ITEM".
		 * Multiple sprites then combine uper name and integer "BOARD_ITEM" + int
		*/ 

		public const string FIELD = "hex_"; //To be followed with an Integer
		public const string EXIT_FIELD = "exit";
		/// <summary>
		/// Equals FIELD followed by the integer 0, the pattern the block comment gives for numbered
		/// sprites.
		/// </summary>
		public const string ENTER_FIELD = "hex_0";
		/// <summary>
		/// The editor entrance and the climber spawn field share the sprite hex_entrance, so
		/// editing one string without the other would separate them.
		/// </summary>
		public const string ENTER_FIELD_EDITOR = "hex_entrance";
		public const string SPAWN_CLIMBER_FIELD_EDITOR	= "hex_entrance";
		// Player Models				
		public const string PURPLE_DROID = "purple_droid";
		/// <summary>
		/// Each color-tagged skill sprite here has a twin with _new appended, for example
		/// bomb_color_green and bomb_color_green_new.
		/// </summary>
		public const string BOBM_COLOR_GREEN = "bomb_color_green";
		public const string BULLET_COLOR_BLUE = "bullet_color_blue";
		public const string STAR_COLOR_RED = "star_color_red";
		public const string RAINBOW_COLOR_LIGHTBLUE = "rainbow_color_lightblue";
		public const string TRIBULLET_COLOR_YELLOW = "tribullet_color_yellow";
		public const string BOMB_COLOR_GREEN_NEW = "bomb_color_green_new";
		public const string BULLET_COLOR_BLUE_NEW = "bullet_color_blue_new";
		public const string STAR_COLOR_RED_NEW = "star_color_red_new";
		public const string RAINBOW_COLOR_LIGHTBLUE_NEW = "rainbow_color_lightblue_new";
		public const string TRIBULLET_COLOR_YELLOW_NEW = "tribullet_color_yellow_new";

		public const string RED_DROID = "red_droid";
		public const string RAINBOW_DROID = "rainbow_droid";
							
		/// <summary>
		/// Combined skills are single lowercase words with no separator, such as doublebomb and
		/// bulletstar.
		/// </summary>
		public const string BOMB = "bomb";
		public const string BULLET = "bullet";
		public const string RAINBOW = "rainbow";
		public const string DOUBLE_BOMB = "doublebomb";
		public const string RAIN_BOMB = "rainbomb";
		public const string RAIN_BULLET = "rainbullet";
		public const string BULLET_BOMB = "bulletbomb";
		public const string DOUBLE_RAINBOW = "doublerainbow";
		public const string BULLET_STAR = "bulletstar";
		public const string LAYERED_ITEM = "layer_";//To be followed by an a-Z
		public const string ICAN_LAYERED_ITEM = "ican_";//To be followed by an a-Z
		public const string DIRT_ITEM = "dirt_";
		public const string ADDMOVES = "addmoves_";//To be followed with an Integer

		/// <summary>
		/// The three dropping diamonds end in a bare digit from 1 to 3, while the treasure box
		/// drops put an underscore before the digit.
		/// </summary>
		public const string DROPPING_1_ITEM = "diamond1";
		public const string DROPPING_2_ITEM = "diamond2";
		public const string DROPPING_3_ITEM = "diamond3";
		public const string EVENT_DROPPING_1_ITEM = "event_currency";
		public const string TREASURE_BOX_DROPPING_1 = "treasure_box_1";
		public const string TREASURE_BOX_DROPPING_2 = "treasure_box_2";
		public const string TREASURE_BOX_DROPPING_3 = "treasure_box_3";

		public const string CAGED_COVER = "caged_";//To be followed with an Integer
		/// <summary>
		/// Begins with spider_ and not with caged_, so it is a separate prefix and not CAGED_COVER
		/// plus a suffix.
		/// </summary>
		public const string SPIDER_CAGED_COVER = "spider_caged_";
		public const string TAPE_COVER = "tape_";
		public const string CREATOR_FIELD = "creator_";
		public const string MAGNET_BACKGROUND = "magnet_bg";
		public const string MAGNET_COVER = "magnet";
		/// <summary>
		/// VIRAL_ITEM and VIRAL_FACTORY_ITEM name chocolate sprites, so the string and not the
		/// identifier picks the sprite.
		/// </summary>
		public const string VIRAL_ITEM = "chocolate";
		public const string VIRAL_FACTORY_ITEM = "chocolate_machine";

		/// <summary>
		/// Gem names are bare color words. The six colored QUESTION_ names below are question_
		/// joined to these words, so question_ plus blue gives QUESTION_BLUE, while QUESTION_RANDOM
		/// uses random rather than random_color.
		/// </summary>
		public const string RANDOM_GEM = "random_color";
		public const string BLUE_GEM = "blue";
		public const string GREEN_GEM = "green";
		public const string PINK_GEM = "pink";
		public const string LIGHTBLUE_GEM = "lightblue";
		public const string RED_GEM = "red";
		public const string YELLOW_GEM = "yellow";
		public const string GLUE = "glue";
		public const string WINDOW = "window";

		public const string BLOCKER = "blocker";
		public const string SPAWNER = "spawner";
		public const string TUTORIAL_COVER = "hexwhite";

		//Map
		public const string MAP_CURRENT = "node_noN";
		/// <summary>
		/// MAP_UNLOCKED and MAP_LOCKED put a word between node_ and the shared noN ending, and
		/// MAP_CURRENT has no such word.
		/// </summary>
		public const string MAP_UNLOCKED = "node_green_noN";
		public const string MAP_LOCKED = "node_cheese_noN";
		//UI
		public const string SELECTION_HIGHLIGHT = "selection_highlight";
		//TEMPLATE
		public const string EMPTY = "empty";
		//COMPANION
		public const string COMPANION_ICON = "icon_companion_";
		public const string BOSS = "boss";
		/// <summary>
		/// Equals LAYERED_ITEM followed by 2.
		/// </summary>
		public const string LAYERED_BASE = "layer_2";
		public const string PORTAL_ENTRANCE = "portal_entrance";
		public const string PORTAL_EXIT = "portal_exit";
		/// <summary>
		/// Climber names use capitalized color words, unlike the lowercase gem names, so they
		/// cannot be formed by joining a gem name to a prefix.
		/// </summary>
		public const string CLIMBER_BLUE = "Climber_Blue";
		public const string CLIMBER_GREEN = "Climber_Green";
		public const string CLIMBER_LIGHTBLUE = "Climber_LightBlue";
		public const string CLIMBER_PINK = "Climber_Pink";
		public const string CLIMBER_RED = "Climber_Red";
		public const string CLIMBER_YELLOW = "Climber_Yellow";
		public const string CLIMBER_RANDOM = "Climber_Random";
		public const string CANNON_FIXED = "cannon_fixed_";//To be followed with a color

		public const string STONE = "stone"; 
		public const string STONE_BULLET = "stone_cover_bullet";
		public const string STONE_BOMB = "stone_cover_bomb";
		public const string STONE_TRIBULLET = "stone_cover_tribullet";
		/// <summary>
		/// The identifier says STARBOMB but the sprite name says starbullet.
		/// </summary>
		public const string STONE_STARBOMB = "stone_cover_starbullet";
		public const string STONE_DOUBLE_BOMB = "stone_cover_double_bomb";
		public const string STONE_RAINBOW = "stone_cover_rainbow";
		public const string STONE_DOUBLE_RAINBOW = "stone_cover_double_rainbow";
		public const string CANNON_ROTATING = "cannon_rotating_";//To be followed with a direction
		/// <summary>
		/// Equals CANNON_GEM_ followed by lightblue_, and it ends in an underscore like
		/// CANNON_GEM_.
		/// </summary>
		public const string CANNON_GEM_LIGHTBLUE = "cannon_gem_lightblue_";
		public const string CANNON_GEM_ = "cannon_gem_";
		public const string CLEANER_ = "fan_";
		public const string ROTATE_CLEANER_ = "rotate_fan_";
		/// <summary>
		/// Wheel variants append a gem count of 4, 5 or 6 to Wheel.
		/// </summary>
		public const string WHEEL = "Wheel";
		public const string WHEEL_4GEM = "Wheel_4Gem";
		public const string WHEEL_5GEM = "Wheel_5Gem";
		public const string WHEEL_6GEM = "Wheel_6Gem";

		public const string QUESTION_BLUE = "question_blue";
		public const string QUESTION_GREEN = "question_green";
		public const string QUESTION_LIGHTBLUE = "question_lightblue";
		public const string QUESTION_PINK ="question_pink";
		public const string QUESTION_RED = "question_red";
		public const string QUESTION_YELLOW = "question_yellow";
		public const string QUESTION_RANDOM = "question_random";
		public const string KEY = "key_";//To be followed with a color and add the number of lock instantly
		public const string LOCK = "lock_";//To be followed with a color and add the number of lock instantly
		/// <summary>
		/// Only the entries ending in an underscore here take a suffix; RANDOM is a full name.
		/// </summary>
		public const string RANDOM = "random";
		public const string SWITCHER = "switcher_";
		public const string CONVERTER = "converter_";
		public const string PIPE = "pipe_";
		public const string PUMPKIN = "pumpkin";
		public const string BLOCKEDGE = "block_edge";
		public const string ELEMENT_BOTTLE = "element_bottle";
	}
}
