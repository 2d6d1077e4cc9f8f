/*
 * Keeps the resource paths of prefabs for board items, boosts, companions, UI screens and avatars
 * as string constants, grouped loosely by the kind of object they build. GetInstance turns such a
 * path into a live object: it loads the asset, clones it, and attaches the clone at the origin of
 * a given transform with unit scale. Most constants are full prefab paths that can go straight to
 * GetInstance. Those ending in an underscore or a slash are prefixes or folders that a full name
 * must still be built from. Being const, the values are copied into each call site at compile
 * time, so editing one means rebuilding every assembly that reads it.
 */
using UnityEngine;
using calmefen;

namespace TorreDor
{
	/// <summary>
	/// Holds only constants and one static method and no instance state, so members are used
	/// without an instance and no call order matters.
	/// </summary>
	public class PrefabAssetPath
    {
		/// <summary>
		/// GAME and BOARD sit directly under Prefabs/Game, while most board items below live one
		/// level deeper, under Prefabs/Game/Items.
		/// </summary>
		public const string GAME = "Prefabs/Game/Game";
		public const string BOARD = "Prefabs/Game/Board";
		public const string STATIC_BOARD_ITEM = "Prefabs/Game/Items/StaticBoardItem";
		public const string BOARD_ITEM_NORMAL = "Prefabs/Game/Items/NormalGemPrefab";
		public const string BOAED_ITEM_ADDMOVES = "Prefabs/Game/Items/AddMovesPrefab";
		public const string BOARD_ITEM_ELEMENTBOTTLE = "Prefabs/Game/Items/ElementBottlePrefab";
		/// <summary>
		/// Ends in an underscore, so it is a prefix and not a whole prefab path; GetInstance
		/// appends nothing, so passing it unchanged asks the loader for an asset literally named
		/// KeyPrefab_.
		/// </summary>
		public const string BOARD_ITEM_KEY = "Prefabs/Game/Items/KeyPrefab_";
		public const string PORTAL_ENTRANCE = "Prefabs/Game/Items/PortalEntrancePrefab";
		/// <summary>
		/// Portal entrance and portal exit are two separate prefabs in the same Items folder.
		/// </summary>
		public const string PORTAL_EXIT = "Prefabs/Game/Items/PortalExitPrefab";

		//Skill
		public const string BOARD_ITEM_BOMB = "Prefabs/Game/Items/BombPrefab";
		/// <summary>
		/// Plain and COLOR variants come in pairs, such as BulletPrefab and ColorBulletPrefab, and
		/// each is a separate asset; nothing in this class picks between them.
		/// </summary>
		public const string BOARD_ITEM_COLOR_BOMB = "Prefabs/Game/Items/ColorBombPrefab";
		public const string BOARD_ITEM_COLOR_BOMB_NORMAL = "Prefabs/Game/Items/ColorBombNormalPrefab";
		public const string BOARD_ITEM_DOUBLE_BOMB = "Prefabs/Game/Items/DoubleBombPrefab";
		public const string BOARD_ITEM_BULLET = "Prefabs/Game/Items/BulletPrefab";
		public const string BOARD_ITEM_COLORBULLET = "Prefabs/Game/Items/ColorBulletPrefab";
		/// <summary>
		/// The horizontal bullet is its own prefab, named by adding _Horizontal to the BulletPrefab
		/// name rather than reusing BOARD_ITEM_BULLET.
		/// </summary>
		public const string BOARD_ITEM_BULLET_HORIZONTAL = "Prefabs/Game/Items/BulletPrefab_Horizontal";
		public const string BOARD_ITEM_BULLETSTAR = "Prefabs/Game/Items/BulletStarPrefab";
		public const string BOARD_ITEM_COLORBULLETSTAR = "Prefabs/Game/Items/ColorBulletStarPrefab";
		public const string BOARD_ITEM_BULLETBOMB = "Prefabs/Game/Items/BulletBombPrefab";
		public const string BOARD_ITEM_COLORBULLETBOMB = "Prefabs/Game/Items/ColorBulletBombPrefab";
		public const string BOARD_ITEM_RAINBOW = "Prefabs/Game/Items/RainbowPrefab";
		public const string BOARD_ITEM_COLORRAINBOW = "Prefabs/Game/Items/ColorRainbowPrefab";
		public const string BOARD_ITEM_RAINBOW_BOMB = "Prefabs/Game/Items/RainbowBombPrefab";
		public const string BOARD_ITEM_RAINBOW_BULLET = "Prefabs/Game/Items/RainbowBulletPrefab";
		public const string BOARD_ITEM_DOUBLE_RAINBOW = "Prefabs/Game/Items/DoubleRainbowPrefab";
		/// <summary>
		/// The identifier says LAYERED_ITEM but the path names FishcanPrefab; the string, not the
		/// identifier, decides which prefab loads.
		/// </summary>
		public const string BOARD_ITEM_LAYERED_ITEM = "Prefabs/Game/Items/FishcanPrefab";
		public const string BOARD_ITEM_ICAN = "Prefabs/Game/Items/IcanPrefab";
		/// <summary>
		/// The plain stone set has eight prefabs, including double bomb and double rainbow; the
		/// countdown stone set below has five and has no double variants.
		/// </summary>
		public const string BOARD_ITEM_STONE = "Prefabs/Game/Items/StonePrefab";
		public const string BOARD_ITEM_STONE_BULLET = "Prefabs/Game/Items/StoneBulletPrefab";
		public const string BOARD_ITEM_STONE_BOMB = "Prefabs/Game/Items/StoneBombPrefab";
		public const string BOARD_ITEM_STONE_TRIBULLET = "Prefabs/Game/Items/StoneTriBulletPrefab";
		public const string BOARD_ITEM_STONE_DOUBLE_BOMB = "Prefabs/Game/Items/StoneDoubleBombPrefab";
		public const string BOARD_ITEM_STONE_RAINBOW = "Prefabs/Game/Items/StoneRainbowPrefab";
		public const string BOARD_ITEM_STONE_DOUBLE_RAINBOW = "Prefabs/Game/Items/StoneDoubleRainbowPrefab";
		public const string BOARD_ITEM_STONE_STARBOMB = "Prefabs/Game/Items/StoneStarbombPrefab";
		public const string BOARD_ITEM_COUNTDOWN_STONE_BULLET = "Prefabs/Game/Items/CountDownStoneBulletPrefab";
		public const string BOARD_ITEM_COUNTDOWN_STONE_BOMB = "Prefabs/Game/Items/CountDownStoneBombPrefab";
		public const string BOARD_ITEM_COUNTDOWN_STONE_TRIBULLET = "Prefabs/Game/Items/CountDownStoneTriBulletPrefab";
		public const string BOARD_ITEM_COUNTDOWN_STONE_RAINBOW = "Prefabs/Game/Items/CountDownStoneRainbowPrefab";
		/// <summary>
		/// Starbomb here has a lowercase b, while the climber path in
		/// BOARD_ITEM_COUNTDOWN_CLIMBER_STARBOMB writes StarBomb; each string has to match its own
		/// asset name exactly.
		/// </summary>
		public const string BOARD_ITEM_COUNTDOWN_STONE_STARBOMB = "Prefabs/Game/Items/CountDownStoneStarbombPrefab";


		/// <summary>
		/// Twice-hit box prefabs come in five shapes: line, round, rainbow, snake and rand.
		/// </summary>
		public const string BOAED_ITEM_SKILL_ADDMOVES = "Prefabs/Game/Items/SkillAddMovesPrefab";
		public const string BOAED_ITEM_TWICE_HIT_LINE_BOX = "Prefabs/Game/Items/TwiceHitBoxLinePrefab";
		public const string BOAED_ITEM_TWICE_HIT_ROUND_BOX = "Prefabs/Game/Items/TwiceHitBoxRoundPrefab";
		public const string BOAED_ITEM_TWICE_HIT_RAINBOW_BOX = "Prefabs/Game/Items/TwiceHitBoxRainbowPrefab";
		public const string BOAED_ITEM_TWICE_HIT_SNAKE_BOX = "Prefabs/Game/Items/TwiceHitBoxSnakePrefab";
		public const string BOAED_ITEM_TWICE_HIT_RAND_BOX = "Prefabs/Game/Items/TwiceHitBoxRandPrefab";

		/// <summary>
		/// The dirt and climber countdown families each list the same five kinds as the stone
		/// countdown family, one prefab per kind.
		/// </summary>
		public const string BOARD_ITEM_COUNTDOWN_DIRT_STARBOMB = "Prefabs/Game/Items/CountDownDirtStarbombPrefab";
		public const string BOARD_ITEM_COUNTDOWN_DIRT_RAINBOW = "Prefabs/Game/Items/CountDownDirtRainbowPrefab";
		public const string BOARD_ITEM_COUNTDOWN_DIRT_TRIBULLET = "Prefabs/Game/Items/CountDownDirtTriBulletPrefab";
		public const string BOARD_ITEM_COUNTDOWN_DIRT_BOMB = "Prefabs/Game/Items/CountDownDirtBombPrefab";
		public const string BOARD_ITEM_COUNTDOWN_DIRT_BULLET = "Prefabs/Game/Items/CountDownDirtBulletPrefab";

		public const string BOARD_ITEM_COUNTDOWN_CLIMBER_BULLET = "Prefabs/Game/Items/CountDownClimberBulletPrefab";
		public const string BOARD_ITEM_COUNTDOWN_CLIMBER_BOMB = "Prefabs/Game/Items/CountDownClimberBombPrefab";
		public const string BOARD_ITEM_COUNTDOWN_CLIMBER_TRIBULLET = "Prefabs/Game/Items/CountDownClimberTriBulletPrefab";
		public const string BOARD_ITEM_COUNTDOWN_CLIMBER_RAINBOW = "Prefabs/Game/Items/CountDownClimberRainbowPrefab";
		public const string BOARD_ITEM_COUNTDOWN_CLIMBER_STARBOMB = "Prefabs/Game/Items/CountDownClimberStarBombPrefab";

		public const string BOARD_ITEM_CAGED_ITEM = "Prefabs/Game/Items/CagedItemPrefab";
		/// <summary>
		/// Like BOARD_ITEM_KEY, this ends in an underscore and is a name prefix; the same holds for
		/// SWITCHER_FIELD, Pipe_FIELD and CONVERTER_COVER below.
		/// </summary>
		public const string BOARD_ITEM_LOCK = "Prefabs/Game/Items/LockPrefab_";
		public const string BOARD_ITEM_NET_FACTORY_ITEM = "Prefabs/Game/Items/NetFactoryItemPrefab";
		public const string BOARD_ITEM_NET_ITEM = "Prefabs/Game/Items/NetItemPrefab";
		public const string BOARD_ITEM_TAPE_ITEM = "Prefabs/Game/Items/TapeItemPrefab";
		public const string BOARD_ITEM_VIRAL_ITEM = "Prefabs/Game/Items/ViralItemPrefab";
		public const string BOARD_ITEM_DIRT = "Prefabs/Game/Items/DirtPrefab";
		public const string BOAED_ITEM_ICECREAM = "Prefabs/Game/Items/IceCreamPrefab";
		public const string BOARD_ITEM_BACKGROUND_FIELD = "Prefabs/Game/Items/BackgroundFieldPrefab";
		/// <summary>
		/// The default background field and the exit field have no Prefab suffix in their asset
		/// names, unlike most items here.
		/// </summary>
		public const string BOARD_ITEM_DEFAULT_BACKGROUND_FIELD = "Prefabs/Game/Items/DefaultBackgroundField";
		public const string BOARD_ITEM_EXIT_FIELD = "Prefabs/Game/Items/ExitField";
		public const string BOARD_ITEM_SWITCHER_FIELD = "Prefabs/Game/Items/SwitcherField_";
		public const string BOARD_ITEM_Pipe_FIELD = "Prefabs/Game/Items/PipeField_";
		public const string BOARD_ITEM_CONVERTER_COVER = "Prefabs/Game/Items/ConverterCover_";
		public const string BOARD_ITEM_CREATOR_FIELD = "Prefabs/Game/Items/CreatorFieldPrefab";
		public const string BOARD_ITEM_MAGNETCOVER = "Prefabs/Game/Items/MagnetCoverItemPrefab";
		public const string BOARD_ITEM_DROPPING = "Prefabs/Game/Items/DroppingItemPrefab";
		public const string BOARD_ITEM_COLUMN_BURSTER_EFFECT = "Prefabs/Game/Items/ColumnBursterEffectPrefab";
		/// <summary>
		/// Lives directly under Prefabs/Game rather than Items, and is paired with
		/// BOARD_ITEM_LAYER_NAME.
		/// </summary>
		public const string BOARD_ITEM_LAYER = "Prefabs/Game/BoardItemLayer";
		/// <summary>
		/// A bare name rather than a path, equal to the final segment of BOARD_ITEM_LAYER, so the
		/// two agree only as long as both are edited together.
		/// </summary>
		public const string BOARD_ITEM_LAYER_NAME = "BoardItemLayer";
		public const string BOARD_ITEM_CLIMBER = "Prefabs/Game/Items/ClimberPrefab";
		public const string BOARD_ITEM_CANNON = "Prefabs/Game/Items/CannonPrefab";
		public const string BOARD_ITEM_CLEANER = "Prefabs/Game/Items/CleanerPrefab";
		public const string BOARD_ITEM_CLEANER_ROTATE = "Prefabs/Game/Items/CleanerRotatePrefab";
		public const string BOARD_ITEM_CANNON_GEM = "Prefabs/Game/Items/CannonGemPrefab";
		/// <summary>
		/// Points at CannonGemBombPrefab, so this path shares the CannonGem stem with
		/// BOARD_ITEM_CANNON_GEM.
		/// </summary>
		public const string BOARD_ITEM_COUNT_DOWN_CANNON_BOMB = "Prefabs/Game/Items/CannonGemBombPrefab";
		public const string BOARD_ITEM_WHEEL = "Prefabs/Game/Items/WheelPrefab";
		/// <summary>
		/// BOOST_VIEW and BOOST_VIEW_5 are two separate prefabs under Prefabs/Game/Boosts, distinct
		/// from the BOOSTS folder under Prefabs/UI/NGUI further down.
		/// </summary>
		public const string BOOST_VIEW = "Prefabs/Game/Boosts/BoostView";
		public const string BOOST_VIEW_5 = "Prefabs/Game/Boosts/BoostView_5";
		/// <summary>
		/// Boss and treasure box each have a whole prefab and a separate part prefab.
		/// </summary>
		public const string BOARD_ITEM_BOSS = "Prefabs/Game/Items/BossPrefab";
		public const string BOARD_ITEM_BOSS_PART = "Prefabs/Game/Items/BossPartPrefab";
		public const string BOARD_ITEM_TREASUREBOX = "Prefabs/Game/Items/TreasureBoxPrefab";
		public const string BOARD_ITEM_BOSS_TREASUREBOXPART = "Prefabs/Game/Items/TreasureBoxPartPrefab";
		public const string BOARD_ITEM_TUTORIAL_COVER = "Prefabs/Game/Items/TutorialCoverPrefab";
		public const string BOARD_ITEM_VIRAL_FACTORY = "Prefabs/Game/Items/ViralFactoryPrefab";
		public const string BOARD_ITEM_QUESTION = "Prefabs/Game/Items/QuestionPrefab";
		public const string BOARD_ITEM_QUESTION_BOX = "Prefabs/Game/Items/QuestionBoxPrefab";
		public const string BOARD_ITEM_QUESTION_BOX_TRAVEL = "Prefabs/Game/Items/QuestionBoxTravelPrefab";
		public const string BOARD_ITEM_PUMPKIN_BOX = "Prefabs/Game/Items/PumpkinBoxPrefab";
		/// <summary>
		/// Prefix shared by the five skill-suffixed pumpkin paths that follow; appending skill76 to
		/// it gives exactly BOARD_ITEM_PUMPKIN_BOX_LINEBOMB.
		/// </summary>
		public const string BOARD_ITEM_PUMPKIN_BOX_ = "Prefabs/Game/Items/PumpkinBoxPrefab_";
		/// <summary>
		/// Suffix numbers run consecutively from 76 to 80 across line bomb, star bomb, round bomb,
		/// triline and rainbow.
		/// </summary>
		public const string BOARD_ITEM_PUMPKIN_BOX_LINEBOMB = "Prefabs/Game/Items/PumpkinBoxPrefab_skill76";
		public const string BOARD_ITEM_PUMPKIN_BOX_STARBOMB = "Prefabs/Game/Items/PumpkinBoxPrefab_skill77";
		public const string BOARD_ITEM_PUMPKIN_BOX_ROUNDBOMB = "Prefabs/Game/Items/PumpkinBoxPrefab_skill78";
		public const string BOARD_ITEM_PUMPKIN_BOX_TRILINE = "Prefabs/Game/Items/PumpkinBoxPrefab_skill79";
		public const string BOARD_ITEM_PUMPKIN_BOX_RAINBOW = "Prefabs/Game/Items/PumpkinBoxPrefab_skill80";

		/// <summary>
		/// Companion items, black holes and the touch collider sit together here even though their
		/// folders differ, so grouping in this class does not strictly follow the folder layout.
		/// </summary>
		public const string COMPANION_ITEM_COLOR_COLLECT = "Prefabs/Game/Items/CompanionColorCollectPrefab";
		public const string COMPANION_SNAKE = "Prefabs/Game/Items/SnakePrefab";
		public const string BOARD_ITEM_BLACK_HOLE = "Prefabs/Game/Items/BlackHolePrefab";
		public const string BOARD_ITEM_BLACK_HOLE_Small = "Prefabs/Game/Items/SmallBlackHolePrefab";
		public const string TOUCH_COLLIDER = "Prefabs/Game/TouchCollider";
		/// <summary>
		/// WORLD_MAP and WORLD_MAP_PREFAB_PATH name different assets, one under
		/// Prefabs/UI/GUIScript and the other under Prefabs/UI/NGUI/WorldMap.
		/// </summary>
		public const string WORLD_MAP = "Prefabs/UI/GUIScript/WorldMap";
		public const string GAME_HUD = "Prefabs/Game/GameHUD";
		public const string CAMERA = "Prefabs/Misc/Camera";
		public const string INTRO_ANIMATION = "Prefabs/Intro/IntroAnimation";
		/// <summary>
		/// Screens from here on live under Prefabs/UI/NGUI, apart from CONTINUE_PATH, which sits
		/// under Prefabs/UI/Spine_Prefab.
		/// </summary>
		public const string OBJECTIVE_VIEW = "Prefabs/UI/NGUI/ObjectiveView";
		public const string COMPANION_VIEW = "Prefabs/UI/NGUI/Companion"  ;

		public const string COMPANION_CHARACTER_VIEW = "Prefabs/UI/NGUI/CharacterScreen";

		public const string TUTORIAL_UI_VIEW = "Prefabs/UI/NGUI/TutorialUIScreen"  ;

		public const string COMMON_TUTORIAL_UI_VIEW = "Prefabs/UI/NGUI/CommonTutorialUIScreen";

		public const string COMMON_UI_ANIMATION = "Prefabs/UI/NGUI/UIAnimationScreen";

		public const string CONNECT_VIEW = "Prefabs/UI/NGUI/ConnectView"  ;
		public const string PREFILL_CONNECT_VIEW = "Prefabs/UI/NGUI/PrefillConnectView";

		public const string HIGHSCORE_VIEW = "Prefabs/UI/NGUI/HighscoreView";

		/// <summary>
		/// Ends in a slash, so it names a folder and not a prefab, and a file name must be joined
		/// on before anything can load from it. The avatar, head, MyPage and victory paths below
		/// are folders in the same way.
		/// </summary>
		public const string BOOSTS = "Prefabs/UI/NGUI/Boosts/";

		public const string AVATAR_PATH = "Prefabs/Avatar/";

		public const string MINI_AVATAR_PATH = "Prefabs/Avatar/Mini/";

		public const string DYNHEAD_PATH = "Prefabs/DHead/";

		public const string MYPAGE_BG_PATH = "Prefabs/MyPage/BG/";
		public const string MYPAGE_ITEM_PATH = "Prefabs/MyPage/Item/";
		public const string MYPAGE_TANTOU_PATH = "Prefabs/MyPage/Tantou/";

		public const string NET_SCOUT_VIEW = "Prefabs/UI/NGUI/NetScoutScreen";
		public const string STORY_MANAGER_VIEW = "Prefabs/UI/NGUI/StoryManagerScreen";

		public const string WORLD_MAP_PREFAB_PATH = "Prefabs/UI/NGUI/WorldMap/Map";

		public const string AVATAR_VICTORY = "Prefabs/UI/NGUI/VictoryScreen/";

		public const string IDENTITY_CONFLICT = "Prefabs/UI/NGUI/IdentityConflictScreen";
		public const string CONTINUE_PATH = "Prefabs/UI/Spine_Prefab/continue";

		/// <summary>
		/// GACHA_PATH and GACHA_MINI are bare folder names without the Prefabs/ root that every
		/// other entry starts with.
		/// </summary>
		public const string GACHA_PATH = "Gacha/";
		public const string GACHA_MINI = "Gacha_mini/";
		public const string WORLD_MAP_BUBBLE_PREFAB = "Prefabs/UI/NGUI/WorldMapPicBubble";

		/// <summary>
		/// Halloween question boxes, skill change types and color gifts each come in the same five
		/// colors (white, green, yellow, brown and blue) with consecutive skill numbers: 147 to
		/// 151, 178 to 182 and 193 to 197.
		/// </summary>
		public const string BOARD_ITEM_HALLOWEEN_QUESTIONBOX_WHITE = "Prefabs/Game/Items/HalloweenQuestionBox_skill147";

		public const string BOARD_ITEM_HALLOWEEN_QUESTIONBOX_GREEN = "Prefabs/Game/Items/HalloweenQuestionBox_skill148";

		public const string BOARD_ITEM_HALLOWEEN_QUESTIONBOX_YELLOW = "Prefabs/Game/Items/HalloweenQuestionBox_skill149";

		public const string BOARD_ITEM_HALLOWEEN_QUESTIONBOX_BROWN = "Prefabs/Game/Items/HalloweenQuestionBox_skill150";

		public const string BOARD_ITEM_HALLOWEEN_QUESTIONBOX_BLUE = "Prefabs/Game/Items/HalloweenQuestionBox_skill151";

		public const string BOARD_ITEM_SKILLCHANGETYPE_WHITE = "Prefabs/Game/Items/SkillChangeType_skill178";

		public const string BOARD_ITEM_SKILLCHANGETYPE_GREEN = "Prefabs/Game/Items/SkillChangeType_skill179";

		public const string BOARD_ITEM_SKILLCHANGETYPE_YELLOW = "Prefabs/Game/Items/SkillChangeType_skill180";

		public const string BOARD_ITEM_SKILLCHANGETYPE_BROWN = "Prefabs/Game/Items/SkillChangeType_skill181";

		public const string BOARD_ITEM_SKILLCHANGETYPE_BLUE = "Prefabs/Game/Items/SkillChangeType_skill182";

		public const string BOARD_ITEM_COLOR_GIFT_WHITE = "Prefabs/Game/Items/ColorGift_skill193";

		public const string BOARD_ITEM_COLOR_GIFT_GREEN = "Prefabs/Game/Items/ColorGift_skill194";

		public const string BOARD_ITEM_COLOR_GIFT_YELLOW = "Prefabs/Game/Items/ColorGift_skill195";

		public const string BOARD_ITEM_COLOR_GIFT_BROWN = "Prefabs/Game/Items/ColorGift_skill196";

		public const string BOARD_ITEM_COLOR_GIFT_BLUE = "Prefabs/Game/Items/ColorGift_skill197";

		/// <summary>
		/// Builds a scene object from a prefab path and attaches it under parent. The loaded asset
		/// is cast with as, so anything that is not a GameObject becomes null, and Unity's
		/// Instantiate throws on a null original rather than returning null.
		/// </summary>
		public static GameObject GetInstance( string path , Transform parent)
		{
			// Instantiate clones the loaded asset, so repeated calls with one path give
			// independent objects that can each be changed without touching the others.
			var instance = GameObject.Instantiate( ResourcesEx.LoadResourcesOrLocal(path) as GameObject);
			// With its default argument, SetParent keeps the world position, rotation and scale
			// and rewrites the local values to match. A null parent moves the clone to the scene
			// root, where local and world coordinates coincide.
			instance.transform.SetParent(parent);
			// Must come after SetParent, because reparenting first recomputes the local position
			// to preserve the world one; for example, under a parent at world (2,0,0) the clone
			// ends at world (2,0,0).
			instance.transform.localPosition = Vector3.zero;
			// Takes on the parent's scale, so under a parent scaled by 0.5 the clone appears at
			// half size; rotation is not reset and keeps the world rotation the clone had.
			instance.transform.localScale = Vector3.one;
			// Nothing here keeps a reference to the clone, so destroying it is up to the caller.
			return instance;
		}
    }
}
